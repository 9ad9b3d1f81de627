// Work log, resolve, postpone and waiting for customer: the work log tab lists, adds, edits
// and deletes a ticket's work logs; the status pages resolve, postpone or park a ticket on the server.
// Tickets changed here: work logs of TK1001 (own ones only), TK1010 resolved, TK1006 postponed,
// TK1008 waiting for the customer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using HeadlessDevice;
using LanroTra.Models;
using LanroTra.ViewModels;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace LanroTra.Tests
{
    /// <summary>
    /// Drives the signed-in app through the shared headless phone with text commands (tap, type,
    /// date, time, pull, answer) and checks the returned screen dumps, toasts and view-model state.
    /// Each test starts from the home page through sign-in. The work log tests then open TK1001's
    /// work log tab, and the status tests open one ticket's resolve, postpone or wait page. Server
    /// reuses the app's stored bearer token to call the API directly, so a test can change data
    /// behind the app's back or clean up after itself. WithExpiredSession swaps both stored
    /// credentials and restores them even when the wrapped assertion throws.
    /// </summary>
    [Collection("phone")]
    public sealed class WorkLogTests
    {
        /// <summary>
        /// Supplies sign-in, text lookup, toast capture and the server base URL, and is shared by
        /// every test in the "phone" collection, which xUnit runs one after another.
        /// </summary>
        private readonly PhoneFixture f;
        private readonly Phone phone;

        public WorkLogTests(PhoneFixture fixture)
        {
            f = fixture;
            phone = fixture.Phone;
        }

        /// <summary>
        /// Expected labels and toasts come from the fixture's texts by key rather than from
        /// literals, so assertions follow whatever text the app shows.
        /// </summary>
        private string T(string key) => f.T(key);

        /// <summary>
        /// The tests treat a non-null result as proof that the command raised a toast, and compare
        /// it to expected text where the wording matters.
        /// </summary>
        private string Toast(string command) => f.Toast(command);

        /// <summary>
        /// Day(-1) is yesterday in day-month-year form with leading zeros, the format the list rows
        /// show. Iso gives the year-first form that the date commands take.
        /// </summary>
        private static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd-MM-yyyy");

        private static string Iso(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

        /// <summary>
        /// SignIn returns the screen dump, which must begin with the home page header before any
        /// ticket can be tapped.
        /// </summary>
        private void Home() => Assert.StartsWith("== HomePage", f.SignIn());

        /// <summary>
        /// Returns the work log page's dump so callers can check the rows shown on arrival without
        /// another screen read.
        /// </summary>
        private string OpenWorkLog()
        {
            Home();
            phone.Do("tap TK1001");
            string screen = phone.Do("tap worklogicon");
            Assert.StartsWith("== TicketWorkLogPage", screen);
            return screen;
        }

        /// <summary>
        /// Runs on the UI thread and reads the view model of whichever page is on top, popups
        /// included. ToList makes a copy, and callers use FindIndex on it as the swipe row index,
        /// which assumes list order equals row order.
        /// </summary>
        private List<WorkLogs> Logs() => phone.Ui.Invoke(() =>
            ((TicketWorklogPageViewModel)ScreenText.TopPage(phone.App, PopupNavigation.Instance.PopupStack, out _).BindingContext)
                .TicketWorkListCollection.ToList());

        // A call straight to the server with the app's session (as another device of jan would make it).
        private async Task<JsonElement> Server(string path)
        {
            // The token is read on the UI thread because Properties belongs to the running app.
            string token = phone.Ui.Invoke(() => (string)phone.App.Properties["authtoken"]);
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Callers read fields of the root, such as "other", which holds the id of a created
            // log.
            return JsonDocument.Parse(await client.GetStringAsync(f.BaseUrl + "iVision_api/" + path)).RootElement;
        }

        // Runs act while the app holds a session the server no longer knows.
        private void WithExpiredSession(Action act)
        {
            // The same dictionary object is changed and restored in place, so the app sees the
            // swap without signing in again.
            var properties = phone.Ui.Invoke(() => phone.App.Properties);
            var kept = phone.Ui.Invoke(() => new[] { properties["authtoken"], properties["MELNOTOR.AUTH"] });
            phone.Ui.Invoke(() => { properties["authtoken"] = "expired"; properties["MELNOTOR.AUTH"] = "expired"; });
            try
            {
                act();
            }
            finally
            {
                // Restoring in finally keeps later tests, which share the phone, from running with
                // the rejected credentials.
                phone.Ui.Invoke(() => { properties["authtoken"] = kept[0]; properties["MELNOTOR.AUTH"] = kept[1]; });
            }
        }

        [Fact]
        public async Task WorkLogTabListsTheTicketsLogsAndPullReloadsThem()
        {
            string screen = OpenWorkLog();
            string hours = T("admin.ticketapp.hours");
            // Rows dump as quoted fields joined by " | ": employee, date, hours and the hours
            // unit.
            Assert.Contains("\"Jan de Vries\" | \"" + Day(-1) + "\" | \"1.5\" | \"" + hours + "\"", screen);
            Assert.Contains("\"Petra Jansen\" | \"" + Day(-2) + "\" | \"0.5\" | \"" + hours + "\"", screen);

            // The log is created on the server only. The next assert shows the open tab does not
            // pick it up until a pull refresh.
            var added = await Server("Ticket/WorkLogCreate/?EntityId=1001&Description=Elders&Date=" + Day(-3) + "&InputTime=0.25");
            Assert.DoesNotContain("\"0.25\"", phone.Screen());
            Assert.Contains("\"Jan de Vries\" | \"" + Day(-3) + "\" | \"0.25\"", phone.Do("pull TicketWorklogListView"));
            // Deletes the extra log by the id the create call returned, so later tests see only
            // the seeded rows.
            await Server("Ticket/WorkLogDelete/?id=" + added.GetProperty("other").GetString());
        }

        [Fact]
        public void AddWorkLogChecksTheHoursAndStoresTheLogOnTheServer()
        {
            OpenWorkLog();
            // "2u" is not a number of hours. The validation label appears and the add button is
            // disabled.
            string screen = phone.Do("type worklogTimeInput 2u");
            Assert.Contains("Label[worklogvalidationlabel] \"" + T("admin.ticketapp.invalid.worklog") + "\"", screen);
            Assert.Contains("Button[AddWorklogBTN] \"" + T("admin.ticketapp.create") + "\" (disabled)", screen);
            // Hours that failed validation are not sent.
            phone.Do("type worklogDescInput Filter vervangen");
            Assert.Equal(T("admin.ticketapp.comment.required"), Toast("tap AddWorklogBTN"));

            // A decimal comma is a decimal point: "0,75" is sent as 0.75 hours.
            phone.Do("date worklogDateInput " + Iso(-4));
            Assert.DoesNotContain("worklogvalidationlabel", phone.Do("type worklogTimeInput 0,75"));
            Assert.NotNull(Toast("tap AddWorklogBTN"));
            // After a successful add, the hours field is cleared back to its placeholder.
            Assert.Contains("Editor[worklogTimeInput] placeholder=\"" + T("admin.ticketapp.worklog.inputtime.placeholder") + "\" text=\"\"", phone.Screen());

            // A new visit reads the log back from the server.
            phone.Do("back");
            // Reopening the ticket makes the tab reload its logs from the server instead of
            // keeping the local list.
            phone.Do("tap TK1001");
            Assert.Contains("\"Jan de Vries\" | \"" + Day(-4) + "\" | \"0.75\"", phone.Do("tap worklogicon"));
            // Descriptions are not part of the row dump, so the view model is read instead.
            Assert.Equal("Filter vervangen", Logs().Single(w => w.DisplayDate == Day(-4)).Description);
        }

        [Fact]
        public void OwnWorkLogIsEditedAndDeletedThroughItsSwipeItemsOthersAreRefused()
        {
            OpenWorkLog();
            // Swipe items are addressed by row index, so Petra's log is located in the view model
            // first.
            int petra = Logs().FindIndex(w => w.EmployeeName == "Petra Jansen");
            string refused = T("admin.ticketapp.donthavepermission");
            Assert.Equal(refused, Toast("tap workLogTicketListView[" + petra + "]/Edit"));
            Assert.Equal(refused, Toast("tap workLogTicketListView[" + petra + "]/Delete"));

            // A fresh log of the signed-in user is created to edit and delete, which leaves the
            // seeded logs unchanged.
            phone.Do("type worklogTimeInput 0.5");
            phone.Do("type worklogDescInput Te wijzigen");
            phone.Do("tap AddWorklogBTN");
            int row = Logs().FindIndex(w => w.Description == "Te wijzigen");
            // The edit popup opens prefilled with the log's stored hours.
            Assert.Contains("Editor[worklogTimePopupInput] placeholder=\"" + T("admin.ticketapp.worklog.inputtime.placeholder") + "\" text=\"0.5\"",
                phone.Do("tap workLogTicketListView[" + row + "]/Edit"));
            phone.Do("type worklogTimePopupInput 2u");
            // The popup's save button is found by its text. Invalid hours give the
            // all-fields-required toast instead of saving.
            Assert.Equal(T("admin.ticketapp.worklog.allfieldsrequired"), Toast("tap " + T("admin.ticketapp.waitforcustomersaveoptions")));
            phone.Do("type worklogTimePopupInput 1,25");
            phone.Do("date worklogDatePopupInput " + Iso(-5));
            Assert.NotNull(Toast("tap " + T("admin.ticketapp.waitforcustomersaveoptions")));
            // Once saved, the popup is closed and its input is gone from the screen.
            Assert.DoesNotContain("worklogTimePopupInput", phone.Screen());
            var log = Logs().Single(w => w.Description == "Te wijzigen");
            // The comma entry is stored as "1.25", and the new date is kept.
            Assert.Equal(("1.25", Day(-5)), (log.InputTime, log.DisplayDate));

            // The row is looked up again by id rather than reusing the earlier index, because the
            // edit changed the log's date.
            phone.Do("tap workLogTicketListView[" + Logs().FindIndex(w => w.Id == log.Id) + "]/Delete");
            // Deleting asks for confirmation. Answering yes sends the delete and raises a toast.
            Assert.NotNull(Toast("answer " + T("admin.ticketapp.delete.yes")));
            // Reopening reloads from the server, which proves the delete was stored there and not
            // only removed from the list.
            OpenWorkLog();
            Assert.DoesNotContain(Logs(), w => w.Id == log.Id);
        }

        [Fact]
        public void CollapseHidesTheAddFormAndExpandShowsItAgain()
        {
            OpenWorkLog();
            string screen = phone.Do("tap collapseicon");
            Assert.DoesNotContain("AddWorklogBTN", screen);
            Assert.Contains("ImageButton source=expandicon", screen);
            screen = phone.Do("tap expandicon");
            Assert.Contains("Button[AddWorklogBTN]", screen);
            Assert.DoesNotContain("expandicon", screen);
        }

        [Fact]
        public void ResolveAsksForSolutionAndHoursThenResolvesTheTicketOnTheServer()
        {
            Home();
            // TK1010 is reached through the emergency service list, and the last assert checks
            // that list again.
            phone.Do("tap emergencyservice");
            phone.Do("tap TK1010");
            Assert.StartsWith("== ResolveTicketPage", phone.Do("tap resolveTicketBUTTON"));
            // Checks run in a fixed order: solution first, then missing hours, then invalid hours.
            Assert.Equal(T("admin.ticketapp.solution.required.field"), Toast("tap resolveticketButton"));
            phone.Do("type resolveSolutionEditor Deurdranger afgesteld");
            Assert.Equal(T("admin.ticketapp.worklog.required"), Toast("tap resolveticketButton"));
            phone.Do("type resolveTimeInput 1u");
            Assert.Equal(T("admin.ticketapp.worklog.somefieldsareinvalid"), Toast("tap resolveticketButton"));
            // Emptied again, the hours are no longer invalid, only missing.
            Assert.DoesNotContain("resolveworklogvalidationlabel", phone.Do("type resolveTimeInput"));
            Assert.Equal(T("admin.ticketapp.worklog.required"), Toast("tap resolveticketButton"));

            Assert.Contains("Editor[resolveTimeInput] placeholder=\"" + T("admin.ticketapp.worklog.inputtime.placeholder") + "\" text=\"1.5\"",
                phone.Do("type resolveTimeInput 1,5"));
            Assert.Contains("[resolvemakePublicCheckbox] [x]", phone.Do("tap " + T("admin.ticketapp.comment.makepublic")));
            Assert.Contains("TK1010", Toast("tap resolveticketButton"));
            Assert.StartsWith("== HomePage", phone.Screen());
            // Once resolved, the ticket no longer appears under emergency service.
            Assert.DoesNotContain("TK1010", phone.Do("tap emergencyservice"));
        }

        [Fact]
        public void PostponeMovesTheTicketToTheChosenDayAndTimeOnTheServer()
        {
            Home();
            // Widening the home range to fourteen days brings TK1006 into the list before the
            // filter is applied.
            phone.Do("date DateStop " + Iso(14));
            phone.Do("tap datefiltericon");
            phone.Do("tap TK1006");
            Assert.StartsWith("== PostponedTicketPage", phone.Do("tap postponedBUTTON"));
            // An empty form is refused with the invalid-fields toast.
            Assert.Equal(T("admin.ticketapp.worklog.somefieldsareinvalid"), Toast("tap postponedticketbtn"));

            phone.Do("date postponedDate " + Iso(2));
            phone.Do("time postponedTime 14:30");
            // An emptied comment and invalid hours are not sent.
            phone.Do("type postponedCommentEditor x");
            phone.Do("type postponedCommentEditor");
            Assert.Equal(T("admin.ticketapp.worklog.somefieldsareinvalid"), Toast("tap postponedticketbtn"));
            phone.Do("type postponedCommentEditor Onderdeel besteld");
            Assert.Contains("[postponedmakePublicCheckbox] [x]", phone.Do("tap " + T("admin.ticketapp.postponemakepublic")));
            // Invalid hours block sending even when the comment and date are valid.
            phone.Do("type postponedTimeInput 2u");
            Assert.Equal(T("admin.ticketapp.worklog.somefieldsareinvalid"), Toast("tap postponedticketbtn"));
            Assert.Contains("text=\"0.5\"", phone.Do("type postponedTimeInput 0,5"));
            // The postpone page reuses the work log description field for its hours.
            phone.Do("type worklogDescInput Voorbereid");
            Assert.Contains("TK1006", Toast("tap postponedticketbtn"));

            // Home's own range (the coming week) now holds the ticket on its new day and time.
            string screen = phone.Screen();
            Assert.StartsWith("== HomePage", screen);
            Assert.Contains("\"TK1006\"", screen);
            // It sits in its new day's group (no other day's header before it) and, ending that day, shows no stop date.
            Assert.Matches(Day(2) + "\"\n(    \"(?!\\w+ \\d\\d-\\d\\d-\\d{4}\").*\n)*    \"TK1006\"", screen);
            // The ticket now shows a one-hour slot starting at the chosen 14:30.
            Assert.Contains("\"14:30 - 15:30\"", screen);
        }

        [Fact]
        public void WaitingForCustomerParksTheTicketOnTheServer()
        {
            Home();
            phone.Do("tap emergencyservice");
            phone.Do("tap TK1008");
            Assert.StartsWith("== WaitForCustomerTicketPage", phone.Do("tap waitingForCustomerBUTTON"));
            // With no comment entered, the invalid-fields toast is shown and nothing is sent.
            Assert.Equal(T("admin.ticketapp.worklog.somefieldsareinvalid"), Toast("tap waitforcustomerticketbtn"));

            phone.Do("type waitforcustomerCommentEditor Wacht op akkoord offerte");
            Assert.Contains("[waitforcustomermakePublicCheckbox] [x]", phone.Do("tap " + T("admin.ticketapp.waitforcustomermakepublic")));
            Assert.Contains("TK1008", Toast("tap waitforcustomerticketbtn"));
            Assert.StartsWith("== HomePage", phone.Screen());
            // Parked tickets drop out of the emergency service list.
            Assert.DoesNotContain("TK1008", phone.Do("tap emergencyservice"));
        }

        // A refused request leaves the answer's Data null: postpone and wait toast the server error and stay.
        [Fact]
        public void PostponeAndWaitWithAnExpiredSessionToastTheServerErrorInsteadOfCrashing()
        {
            // The count is taken first so the last assert can show that neither refused request
            // recorded an error on the phone.
            int errors = phone.Errors.Count;
            Home();
            string error = T("admin.ticketapp.server.error");
            phone.Do("tap TK1001");
            phone.Do("tap postponedBUTTON");
            phone.Do("type postponedCommentEditor Later");
            // Only the tap runs with the rejected credentials, so opening the page and typing used
            // the valid session.
            WithExpiredSession(() => Assert.Equal(error, Toast("tap postponedticketbtn")));
            Assert.StartsWith("== PostponedTicketPage", phone.Screen());

            Home();
            phone.Do("tap emergencyservice");
            // TK1007 is used here so the ticket parked by the waiting-for-customer test is not
            // touched.
            phone.Do("tap TK1007");
            phone.Do("tap waitingForCustomerBUTTON");
            phone.Do("type waitforcustomerCommentEditor Later");
            WithExpiredSession(() => Assert.Equal(error, Toast("tap waitforcustomerticketbtn")));
            Assert.StartsWith("== WaitForCustomerTicketPage", phone.Screen());
            // An unchanged count means both refusals ended in a toast and no exception was
            // recorded.
            Assert.Equal(errors, phone.Errors.Count);
        }
    }
}
