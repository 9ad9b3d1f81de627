// The home page's two lists: planned tickets by day within a date range, unplanned ones by
// priority, load more, pull to refresh, and the menu and plus icons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace LanroTra.Tests
{
    /// <summary>
    /// Drives the home page's two ticket lists through the phone and checks the rendered screen
    /// text. Helpers call the server's HTTP API directly to create or park tickets, so the lists
    /// change without the app knowing. The tests check the scheduled list's day grouping and card
    /// fields, the date filter, paging with load more, pull to refresh, and the menu and plus
    /// icons. Stopping the server partway checks that a failure shows as a toast with no new logged
    /// error.
    /// </summary>
    [Collection("phone")]
    public sealed class HomeTests
    {
        private readonly PhoneFixture f;

        public HomeTests(PhoneFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Counts quoted TK-plus-digits values on the screen, which the tests treat as the number
        /// of ticket cards.
        /// </summary>
        private static int Cards(string screen) => Regex.Matches(screen, "\"TK\\d+\"").Count;

        // Calls the server as jan, outside the app.
        private async Task<JsonElement> Api(string path)
        {
            using var client = new HttpClient();
            // Encodes each character as its code doubled followed by "*": "jan" is j 106, a 97, n
            // 110, which gives 212*194*220*.
            string encoded(string s) => string.Concat(s.Select(c => (c * 2) + "*"));
            // Each call signs in anew and takes the bearer token from access_token, so helpers
            // never depend on the app's session.
            var login = JsonDocument.Parse(await client.GetStringAsync(f.BaseUrl + "ixteVio_api/Customer/SignIn/?Username=" + encoded("jan") + "&Password=" + encoded("welkom01")));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login.RootElement.GetProperty("access_token").GetString());
            return JsonDocument.Parse(await client.GetStringAsync(f.BaseUrl + "ixteVio_api/" + path)).RootElement;
        }

        // Adds unplanned tickets to the server.
        private async Task<List<string>> NewTickets(int count)
        {
            var ids = new List<string>();
            for (int i = 0; i < count; i++)
                ids.Add((await Api("Ticket/CreateTicket?CompanyId=1&ContactId=11&InternalCompanyId=1&AddressId=101&Subject=Extra" + i)).GetProperty("other").GetString());
            return ids;
        }

        // Sets tickets to waiting for the customer, which takes them off the unplanned list.
        private async Task Park(IEnumerable<string> ids)
        {
            foreach (string id in ids)
                await Api("Ticket/TicketWaitingForCustomer/?ticketId=" + id + "&comment=test&publicComment=false");
        }

        [Fact]
        public void ScheduledListShowsThisWeeksTicketsByDayWithTheirCards()
        {
            string screen = f.SignIn();
            // Today's date in dd-MM-yyyy closes a quoted header with the first card's number on
            // the next line, which shows the list groups by day.
            Assert.Contains(DateTime.Today.ToString("dd-MM-yyyy") + "\"\n    \"TK1001\"", screen);
            Assert.Contains("\"Bakkerij Van Dam\"", screen);
            Assert.Contains("\"Oven slaat af tijdens het bakken\"", screen);
            Assert.Matches("\"\\d\\d:\\d\\d - \\d\\d:\\d\\d", screen);
            // A ticket outside the default range is absent, and no load-more row appears.
            Assert.DoesNotContain("TK1006", screen);
            Assert.DoesNotContain(f.T("admin.ticketapp.listloadmore"), screen);

            // A ticket whose details can't be had stays on the list and the failure is shown.
            f.Server.StopAsync().GetAwaiter().GetResult();
            int errors = f.Phone.Errors.Count;
            Assert.NotNull(f.Toast("tap TK1001"));
            Assert.Equal(errors, f.Phone.Errors.Count);
            Assert.StartsWith("== HomePage", f.Phone.Screen());
        }

        [Fact]
        public void DateFilterReloadsTheListForTheChosenRange()
        {
            f.SignIn();
            f.Phone.Do("date DateStart " + DateTime.Today.AddDays(9).ToString("yyyy-MM-dd"));
            f.Phone.Do("date DateStop " + DateTime.Today.AddDays(12).ToString("yyyy-MM-dd"));
            string screen = f.Phone.Do("tap datefiltericon");
            Assert.Contains("TK1006", screen);
            Assert.DoesNotContain("TK1001", screen);
        }

        [Fact]
        public async Task ToBeScheduledListLoadsMoreAndRefreshesOnPull()
        {
            f.SignIn();
            // Tops the server's unplanned count up to exactly 21, so a page of 20 leaves one
            // ticket for load more. With 21 or more already present, the loop adds none.
            var existing = (await Api("Ticket/TicketList/?ToBeScheduled=true&PageSize=100")).GetProperty("Total").GetInt32();
            var added = await NewTickets(21 - existing);
            string screen = f.Phone.Do("tap emergencyservice");
            Assert.Contains("\"" + f.T("admin.ticketapp.listloadmore") + "\"", screen);
            Assert.Equal(20, Cards(screen));
            // Load more appends the 21st card to the 20 already shown.
            Assert.Equal(21, Cards(f.Phone.Do("tap " + f.T("admin.ticketapp.listloadmore"))));

            // The list the menu opens refreshes on a pull too.
            f.Phone.Do("menu");
            f.Phone.Do("tap " + f.T("admin.ticketapp.notscheduled"));
            // Parking two of the added tickets drops the total to 19, under one page, so the
            // pulled list has 19 cards and no load-more row.
            await Park(added.Take(2));
            screen = f.Phone.Do("pull TicketHomePageView");
            // The screen shows no "refreshing" text once the pull has finished.
            Assert.DoesNotContain("refreshing", screen);
            Assert.Equal(19, Cards(screen));
            Assert.DoesNotContain(f.T("admin.ticketapp.listloadmore"), screen);
            Assert.Contains("\"TK1007\"", screen);
        }

        [Fact]
        public void MenuAndPlusIconsOpenTheDrawerAndTheNewTicketPage()
        {
            f.SignIn();
            Assert.Contains("== drawer", f.Phone.Do("tap menu_icon"));
            // Chooses the scheduled list from the drawer to get back to the home page before
            // tapping the plus icon.
            f.Phone.Do("tap " + f.T("admin.ticketapp.scheduled"));
            Assert.StartsWith("== AddTicketPage", f.Phone.Do("tap plus_icon"));
        }
    }
}
