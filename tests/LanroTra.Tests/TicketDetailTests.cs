// The ticket detail page: opening it from the home list, pull to refresh, tapping values, the
// attachments, the tabs, back, and the status buttons.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using HeadlessDevice;
using Xamarin.Forms;
using Xunit;

namespace LanroTra.Tests
{
    /// <summary>
    /// Opens tickets from the home list after a fresh sign-in and checks the detail page's labels,
    /// attachments, value-tap actions, tabs and status buttons. The checks read the rendered screen
    /// and the phone's log of toasts and opened addresses. The constructor records the phone's
    /// error count, and most tests end by asserting it is unchanged, so any error the app logs
    /// fails the test. Some steps change the server behind the app's back, by a direct HTTP upload
    /// or by stopping it, to see what a pull or tap does next.
    /// </summary>
    [Collection("phone")]
    public sealed class TicketDetailTests
    {
        private readonly PhoneFixture f;
        private readonly Phone phone;
        /// <summary>
        /// The error count when this instance is built; xUnit builds a new instance for each test,
        /// so every test compares against its own starting count.
        /// </summary>
        private int errors;

        public TicketDetailTests(PhoneFixture fixture)
        {
            f = fixture;
            phone = fixture.Phone;
            errors = phone.Errors.Count;
        }

        /// <summary>
        /// Prefixes the app's key namespace, so callers pass only the last part, such as "copy" or
        /// "yes".
        /// </summary>
        private string T(string key) => f.T("admin.ticketapp." + key);

        // A fresh sign-in as jan, then a ticket opened from the home list (the unscheduled one when asked).
        private string Open(string ticket, bool unscheduled = false)
        {
            // Every call rebuilds the server and wipes the app, so each opening starts from the
            // seed's data.
            Assert.StartsWith("== HomePage", f.SignIn());
            if (unscheduled)
                phone.Do("tap emergencyservice");
            string screen = phone.Do("tap " + ticket);
            Assert.StartsWith("== TicketDetailPage", screen);
            return screen;
        }

        /// <summary>
        /// A log position; LogSince returns the entries added after it, so an assert sees only what
        /// the following steps produced.
        /// </summary>
        private int LogMark() => phone.Log.Count;

        private string[] LogSince(int mark) => phone.Log.Skip(mark).ToArray();

        [Fact]
        public async Task TicketCardOpensTheDetailAndPullReloadsIt()
        {
            string screen = Open("TK1001");
            // The title is the localized caption, then " | ", then the ticket number.
            Assert.Contains("Label[TitleLabel] \"" + T("ticketdetailtittle") + " | TK1001\"", screen);
            Assert.Contains("Label[Company] \"Bakkerij Van Dam\"", screen);
            Assert.Contains("Label[Address] \"Hoofdstraat 12, 3011 AB Rotterdam\"", screen);
            Assert.Contains("Label[CompanyPhoneNumber] \"010-4567890\"", screen);
            Assert.Contains("Label[CellPhoneNumber] \"06-12345678\"", screen);
            Assert.Contains("Label[AssigneeName] \"Jan de Vries\"", screen);
            Assert.Contains("Label[Subject] \"Oven slaat af tijdens het bakken\"", screen);
            Assert.Contains("\"Oven 2 slaat na ongeveer 20 minuten af. Foutcode E4 op het display.\"", screen);
            Assert.Contains("Label[StartDate]", screen);
            Assert.Contains("[0] \"Jan de Vries\"", screen);
            Assert.Contains("\"foutcode-e4.png\"", screen);

            // Someone else adds a file to the ticket; a pull shows it.
            string token = phone.Ui.Invoke(() => Application.Current.Properties["authtoken"].ToString());
            using (var client = new HttpClient())
            using (var form = new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 1, 2 }), "files", "pulled.txt" } })
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                (await client.PostAsync(f.BaseUrl + "ixteVio_api/common/UploadAttachment/?EntityId=1001&EntityName=Ticket", form)).EnsureSuccessStatusCode();
            }
            // The page does not pick up the new file until it is pulled.
            Assert.DoesNotContain("pulled.txt", phone.Screen());
            screen = phone.Do("pull TicketListDetailView");
            Assert.Contains("\"pulled.txt\"", screen);
            Assert.DoesNotContain("refreshing", screen);
            // The reload keeps the other fields as well as updating the attachment list.
            Assert.Contains("Label[Company] \"Bakkerij Van Dam\"", screen);

            // With the server gone, a pull says why and stops the spinner.
            await f.Server.StopAsync();
            // With the server stopped, the pull must raise a toast, stop the spinner and log no
            // phone error.
            Assert.NotNull(f.Toast("pull TicketListDetailView"));
            Assert.DoesNotContain("refreshing", phone.Screen());
            Assert.Equal(errors, phone.Errors.Count);
        }

        [Fact]
        public void TappingValuesCopiesCallsOrOpensTheMap()
        {
            Open("TK1001");
            int mark = LogMark();
            phone.Do("tap CompanyPhoneNumber");
            // Tapping the company phone number offers choices; answering copy toasts the localized
            // confirmation and puts the number on the clipboard.
            Assert.Equal(T("textcopytoclipboard"), f.Toast("answer " + T("copy")));
            Assert.Equal("010-4567890", phone.Clipboard.Text);

            phone.Do("tap PhoneNumber");
            // The call choice on this label opens a tel: address with its number.
            phone.Do("answer " + T("call"));
            Assert.Contains("open: tel:010-4567891", LogSince(mark));

            phone.Do("tap Address");
            phone.Do("answer " + T("opengooglemap"));
            // The map choice opens a geo: address at 0,0 whose query is the address,
            // percent-encoded.
            Assert.Contains("open: geo:0,0?q=Hoofdstraat%2012%2C%203011%20AB%20Rotterdam", LogSince(mark));

            // Any other value (here a primary assignee row) offers copy only.
            phone.Do("tap PrimaryAssigneesListView[0]/Jan de Vries");
            phone.Do("answer " + T("copy"));
            Assert.Equal("Jan de Vries", phone.Clipboard.Text);
            Assert.Equal(errors, phone.Errors.Count);
        }

        [Fact]
        public async Task AttachmentsUploadDownloadPreviewAndDelete()
        {
            Open("TK1009", unscheduled: true);
            // A random suffix keeps the name from matching any other file on the screen.
            string name = "note-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".txt";
            string file = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(file, "stored bytes");
            phone.Do("tap addAttachmentTicketBUTTON");
            // Answering Document chooses the file source; the attach command then hands the phone
            // the file to upload.
            phone.Do("answer Document");
            string screen = phone.Do("attach " + file);
            Assert.Contains("\"" + name + "\"", screen);

            // Download opens the attachment's address, where the server serves the uploaded bytes.
            int mark = LogMark();
            phone.Do("tap " + T("download"));
            // Exactly one "open: " entry must follow the download tap; Substring(6) drops that
            // prefix and leaves the address.
            string opened = LogSince(mark).Single(l => l.StartsWith("open: ")).Substring(6);
            // The address is fetched with a separate client, outside the app, and must return the
            // stored text.
            Assert.Equal("stored bytes", await new HttpClient().GetStringAsync(opened));

            // A picture from the gallery is uploaded under a .jpg name and opens in the image popup; a tap closes it.
            string picture = Path.Combine(Path.GetTempPath(), "picture.png");
            // Only the uploaded name matters to the asserts below, so the picture's content is a
            // short byte array.
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            phone.Do("tap addAttachmentTicketBUTTON");
            phone.Do("answer Photo & Video Library");
            screen = phone.Do("attach " + picture);
            // Splits the screen on quotes and takes the only piece ending in .jpg; Single throws
            // if there is none or more than one.
            string jpg = screen.Split('"').Single(s => s.EndsWith(".jpg"));
            Assert.StartsWith("== popup ImageViewPopup", phone.Do("tap " + jpg));
            // A second tap on the same name closes the popup and returns to the detail page.
            Assert.StartsWith("== TicketDetailPage", phone.Do("tap " + jpg));

            // Delete asks first; the first deletable row is the note.
            phone.Do("tap " + T("delete"));
            // Confirming deletes the note while the picture stays listed.
            screen = phone.Do("answer " + T("yes"));
            Assert.DoesNotContain(name, screen);
            Assert.Contains(jpg, screen);
            Assert.Equal(errors, phone.Errors.Count);
        }

        [Fact]
        public void TabsOpenTheirPagesAndBackReturnsToTheList()
        {
            // The work log tab shows only for a ticket that manages work logs.
            Assert.DoesNotContain("worklogbtn", Open("TK1004"));
            // Back from the detail page returns to the home page.
            Assert.StartsWith("== HomePage", phone.Do("back"));

            Open("TK1001");
            Assert.StartsWith("== TicketWorkLogPage", phone.Do("tap worklogtabbutton"));
            Open("TK1001");
            Assert.StartsWith("== TicketCommentPage", phone.Do("tap commenttabicon"));
            Open("TK1001");
            Assert.StartsWith("== TicketDependPage", phone.Do("tap dependencytabicon"));
            Open("TK1001");
            // The info tab reopens the detail page, and its back icon then returns to the home
            // page.
            Assert.StartsWith("== TicketDetailPage", phone.Do("tap infotabbutton"));
            Assert.StartsWith("== HomePage", phone.Do("tap backbuttonicon"));
            Assert.Equal(errors, phone.Errors.Count);
        }

        [Fact]
        public void StatusButtonsOpenTheirPagesOrRefuseAnotherAssigneesTicket()
        {
            string screen = Open("TK1001");
            // A scheduled ticket offers postpone and resolve but no waiting-for-customer button.
            Assert.DoesNotContain("waitingForCustomerBUTTON", screen);
            Assert.StartsWith("== ResolveTicketPage", phone.Do("tap resolveTicketBUTTON"));
            Open("TK1001");
            Assert.StartsWith("== PostponedTicketPage", phone.Do("tap postponedBUTTON"));

            // An unplanned ticket offers waiting-for-customer instead of postpone, and shows no dates.
            screen = Open("TK1007", unscheduled: true);
            Assert.DoesNotContain("postponedBUTTON", screen);
            // No start date field appears for an unplanned ticket.
            Assert.DoesNotContain("TicketDetailStartDate", screen);
            Assert.StartsWith("== WaitForCustomerTicketPage", phone.Do("tap waitingForCustomerBUTTON"));

            // TK1012 is assigned to someone else: every status button refuses.
            Open("TK1012", unscheduled: true);
            foreach (var button in new[] { "resolveTicketBUTTON", "waitingForCustomerBUTTON" })
                Assert.Equal(T("not.allowed"), f.Toast("tap " + button));
            // After the refusals the detail page is still the one showing.
            Assert.StartsWith("== TicketDetailPage", phone.Screen());
            Assert.Equal(errors, phone.Errors.Count);
        }
    }
}
