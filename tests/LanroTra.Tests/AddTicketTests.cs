// Adding a ticket: the plus icon on the home page opens AddTicketPage, a typed company is
// searched and chosen, and create stores the ticket on the server, through the app's pages on the phone.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using HeadlessDevice;
using Xunit;

namespace LanroTra.Tests
{
    [Collection("phone")]
    public sealed class AddTicketTests
    {
        private readonly PhoneFixture f;
        private readonly Phone phone;

        public AddTicketTests(PhoneFixture fixture)
        {
            f = fixture;
            phone = fixture.Phone;
        }

        private string T(string key) => f.T(key);

        // Starts the app anew, signs in as jan when asked, and taps the plus icon of the home page.
        private string OpenAddTicket()
        {
            string screen = f.SignIn();
            screen = phone.Do("tap plus_icon");
            Assert.StartsWith("== AddTicketPage", screen);
            return screen;
        }

        [Fact]
        public void PlusIconOpensThePageWithTheListsOfNoCompany()
        {
            string screen = OpenAddTicket();
            // Company 0 has no contacts or addresses; every internal company is offered, the default chosen.
            Assert.Contains("Picker[ctcontact] selected=\"\" items: \n", screen);
            Assert.Contains("Picker[ctinternalcompany] selected=\"Lanro Service B.V.\" items: [0] Lanro Service B.V., [1] Lanro Installatie B.V.", screen);
            Assert.Contains("Picker[ctaddress] selected=\"\" items: \n", screen);
        }

        [Fact]
        public void ThreeTypedLettersListMatchingCompaniesByNameAndChoosingOneFillsItsLists()
        {
            OpenAddTicket();
            // Two letters search nothing.
            Assert.DoesNotContain("ctcompanyListView", phone.Do("type ctcompany va"));
            string screen = phone.Do("type ctcompany van");
            Assert.Contains("ListView[ctcompanyListView] (2 rows)\n  [0] \"Bakkerij Van Dam\"\n  [1] \"Van Leeuwen Installatietechniek\"", screen);

            screen = phone.Do("select ctcompanyListView 1");
            Assert.Contains("Entry[ctcompany] placeholder=\"" + T("admin.ticketapp.company") + "\" text=\"Van Leeuwen Installatietechniek\"", screen);
            Assert.DoesNotContain("ctcompanyListView", screen);
            Assert.Contains("Picker[ctcontact] selected=\"Tom van Leeuwen\" items: [0] Tom van Leeuwen\n", screen);
            Assert.Contains("Picker[ctaddress] selected=\"Industrieweg 8, 2651 BE Berkel en Rodenrijs\"", screen);
        }

        [Fact]
        public void CreateStoresTheTicketAndReturnsHome()
        {
            OpenAddTicket();
            string subject = "Deur klemt & piept " + Guid.NewGuid().ToString("N").Substring(0, 6);
            phone.Do("type ctcompany bakkerij");
            phone.Do("select ctcompanyListView 0");
            phone.Do("pick ctaddress 1");
            phone.Do("type ctsubject " + subject);
            phone.Do("type ctinternalDescription Scharnier vervangen");
            phone.Do("type ctexternalDescription Monteur komt langs");
            Assert.StartsWith("== HomePage", phone.Do("tap AddTicketBTN"));

            string screen = phone.Do("tap emergencyservice");
            Assert.Contains("\"Bakkerij Van Dam\"\n    \"" + subject + "\"", screen);
        }

        [Fact]
        public void MissingCompanyChoiceOrSubjectToastsAndCreatesNothing()
        {
            OpenAddTicket();
            phone.Do("back");
            int tickets = Regex.Matches(phone.Do("tap emergencyservice"), "\"TK\\d+\"").Count;
            phone.Do("tap plus_icon");

            // A typed company that was not chosen leaves the contact and address lists empty.
            phone.Do("type ctcompany Bakkerij");
            Assert.Equal(T("admin.ticketapp.required.internalcompanyid"), f.Toast("tap AddTicketBTN"));

            phone.Do("select ctcompanyListView 0");
            Assert.Equal(T("admin.ticketapp.required.subject"), f.Toast("tap AddTicketBTN"));
            Assert.StartsWith("== AddTicketPage", phone.Screen());

            // Another name typed over the chosen company is not that company.
            phone.Do("type ctsubject Deur klemt");
            phone.Do("type ctcompany Van Leeuwen");
            Assert.Equal(T("admin.ticketapp.required.internalcompanyid"), f.Toast("tap AddTicketBTN"));

            phone.Do("back");
            Assert.Equal(tickets, Regex.Matches(phone.Do("tap emergencyservice"), "\"TK\\d+\"").Count);
        }
    }
}
