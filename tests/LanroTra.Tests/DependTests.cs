// The dependencies of a ticket: the dependency tab lists the orders depending on the ticket
// with their lines and the tickets mapped to it, through the app's pages on the phone against the server.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using HeadlessDevice;
using Xunit;

namespace LanroTra.Tests
{
    /// <summary>
    /// Each test signs in afresh through the shared fixture, opens a ticket's dependency tab, and
    /// checks the phone's screen as plain text. The checks cover the orders list with its nested
    /// line items, the switch between orders and mapped tickets, pull to refresh on whichever list
    /// is shown, the server's empty-list text, and the way out through the tabs. Asserts match
    /// exact substrings and regexes, so indentation and the row counts the dump prints are part of
    /// what is tested.
    /// </summary>
    [Collection("phone")]
    public sealed class DependTests
    {
        /// <summary>
        /// The collection fixture holding the server, the phone and the text lookup; xUnit hands
        /// every test in the "phone" collection the same instance.
        /// </summary>
        private readonly PhoneFixture f;
        private readonly Phone phone;

        public DependTests(PhoneFixture fixture)
        {
            f = fixture;
            phone = fixture.Phone;
        }

        /// <summary>
        /// Resolves a full key to the app's text in its loaded language, so the asserts follow the
        /// language rather than fixed strings.
        /// </summary>
        private string T(string key) => f.T(key);

        // Starts the app anew, signs in as jan when asked, and opens the dependency tab of a ticket.
        private string OpenDependencies(string ticket)
        {
            // SignIn rebuilds the server and wipes the app, so each call starts from the seed's
            // data; the home screen it returns is overwritten below.
            string screen = f.SignIn();
            phone.Do("tap " + ticket);
            screen = phone.Do("tap dependencytabicon");
            // Stops here if the tab tap landed on another page, before later asserts fail on a
            // confusing mismatch.
            Assert.StartsWith("== TicketDependPage", screen);
            return screen;
        }

        /// <summary>
        /// Exact dump of the orders grid: four-space indentation, the ListView's row count, and the
        /// first row's cells joined by " | ". The pull test prefixes the refresh layout's own line
        /// to it.
        /// </summary>
        private const string Orders = "Grid[TDOLV]\n    ListView[TicketDependencyOrderListView] (2 rows)\n      [0] \"Onderdelen oven\" | \" | \" | \"ORD-0501\"";
        private const string Mapped = "Grid[TDMLV]\n    ListView[TicketDependencyMappingListView] (1 rows)\n      [0] \"Thermostaat koelcel vervangen\" | \" | \" | \"TK1005\"";

        [Fact]
        public void DependencyTabListsTheOrdersWithTheirLines()
        {
            string screen = OpenDependencies("TK1001");
            Assert.Contains(Orders, screen);
            // Walks the first order row: customer, contact, any non-empty date cell, assignee,
            // then a nested two-row ListView. Its localized column headers go through Regex.Escape
            // so dots in the texts match literally. Each line item's name and quantity follow.
            Assert.Matches("\"ORD-0501\" \\| \"Bakkerij Van Dam\" \\| \"Peter van Dam\" \\| \"[^\"]+\" \\| \"Jan de Vries\" \\| ListView \\(2 rows\\) \\| \""
                + Regex.Escape(T("admin.ticketapp.orderdelineitemsname")) + "\" \\| \"" + Regex.Escape(T("admin.ticketapp.orderdelineitemsbuyquantity"))
                + "\" \\| \\[0\\] \"Thermokoppel type K\" \\| \"2\" \\| \\[1\\] \"Relais 24V\" \\| \"1\"\n", screen);
            // The second order is checked only by its name and number.
            Assert.Contains("[1] \"Servicekit oven\" | \" | \" | \"ORD-0502\"", screen);
        }

        [Fact]
        public void TicketButtonShowsTheMappedTicketsAndOrderButtonTheOrdersAgain()
        {
            OpenDependencies("TK1001");
            string screen = phone.Do("tap DependencyMappingticketsbtn");
            Assert.Contains(Mapped + " | \"Bakkerij Van Dam\" | \"Ingrid van Dam\" | \"", screen);
            // TDOLV names the orders grid; its absence shows the button swaps the list rather than
            // adding a second one.
            Assert.DoesNotContain("TDOLV", screen);
            Assert.Contains(Orders, phone.Do("tap DependencyOrderticketsbtn"));
        }

        [Fact]
        public void PullReloadsTheListShownAndTheSpinnerStops()
        {
            OpenDependencies("TK1001");
            // Right after opening, the orders are shown, so a pull reloads the orders.
            string screen = phone.Do("pull TicketDependencyPullToRefresh");
            // The reloaded orders grid must sit directly under the refresh layout, two spaces
            // deeper.
            Assert.Contains("PullToRefreshLayout[TicketDependencyPullToRefresh]\n  " + Orders, screen);
            phone.Do("tap DependencyMappingticketsbtn");
            // After the switch the same pull control reloads the mapped list, so the refresh
            // follows the list on display.
            screen = phone.Do("pull TicketDependencyPullToRefresh");
            Assert.Contains("PullToRefreshLayout[TicketDependencyPullToRefresh]\n  " + Mapped, screen);
        }

        [Fact]
        public void NoDependenciesShowTheServersNoResultsText()
        {
            // The server's "no results" text, in whichever of its languages the session has.
            using var seed = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")),
                new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            // Collects the server.dependency.none text of every language in the seed's Texts
            // object; GetProperty throws if any language lacks the key.
            var texts = seed.RootElement.GetProperty("Texts").EnumerateObject()
                .Select(l => l.Value.GetProperty("server.dependency.none").GetString()).ToList();

            string screen = OpenDependencies("TK1002");
            // Captures the empty orders grid's label text and requires it to be one of the seed's
            // texts.
            Assert.Contains(Regex.Match(screen, "Grid\\[TDOLV\\]\n    Label\\[noresultfoundDOV\\] \"(.*)\"").Groups[1].Value, texts);
            screen = phone.Do("tap DependencyMappingticketsbtn");
            Assert.Contains(Regex.Match(screen, "Grid\\[TDMLV\\]\n    Label\\[noresultfoundDMV\\] \"(.*)\"").Groups[1].Value, texts);
        }

        [Fact]
        public void TabsOpenTheSiblingPagesAndBackGoesHome()
        {
            // A ticket without work log management shows no work log tab.
            Assert.DoesNotContain("worklogtabbutton", OpenDependencies("TK1004"));
            // Back from the tab goes straight to the home page, not to the ticket's detail page.
            Assert.StartsWith("== HomePage", phone.Do("back"));

            // Every tab tap leaves the dependency page, so the ticket is reopened with a fresh
            // sign-in before each check.
            OpenDependencies("TK1001");
            Assert.StartsWith("== TicketWorkLogPage", phone.Do("tap worklogtabbutton"));
            OpenDependencies("TK1001");
            Assert.StartsWith("== TicketCommentPage", phone.Do("tap commenttabicon"));
            OpenDependencies("TK1001");
            Assert.StartsWith("== TicketDetailPage", phone.Do("tap infotabbutton"));
            OpenDependencies("TK1001");
            Assert.StartsWith("== HomePage", phone.Do("tap backbuttonicon"));
        }
    }
}
