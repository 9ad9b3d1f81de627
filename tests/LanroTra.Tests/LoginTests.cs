// Host page, sign-in, remembered credentials and session, language, links, the menu with logout,
// and the lost-connection popup, each through the app's own pages against the server.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace LanroTra.Tests
{
    /// <summary>
    /// Walks the app's start-up screens against a fresh server. The tests cover the host page's
    /// address checks, sign-in validation and the saved session, the language popup, the credential
    /// encoding, password recovery, the menu's employee details and lists, and the lost-connection
    /// popup. Nearly every test starts with Fresh or SignIn, so it begins from a wiped install and
    /// a server in its seed state. Besides the rendered screen, the tests read
    /// Application.Current.Properties on the phone's UI thread and the phone's log of toasts and
    /// opened addresses.
    /// </summary>
    [Collection("phone")]
    public sealed class LoginTests
    {
        private readonly PhoneFixture f;

        public LoginTests(PhoneFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Reads a persisted app property through the phone's UI dispatcher; a missing key yields
        /// null instead of throwing.
        /// </summary>
        private object Property(string key) =>
            f.Phone.Ui.Invoke(() => Application.Current.Properties.TryGetValue(key, out object value) ? value : null);

        [Fact]
        public void HostPageRefusesEmptyAndWrongAddressesThenConnectsAndReturnsToLogin()
        {
            var phone = f.Phone;
            f.Fresh();
            // A loopback address on port 1: well formed but with nothing expected to answer, so
            // the refusal is "Invalid host" rather than the empty-field message.
            phone.Do("type HostEntry 127.0.0.1:1");
            Assert.Equal("Invalid host", f.Toast("tap hostbtn"));
            // Typing an empty string clears the entry before the second check.
            phone.Do("type HostEntry ");
            Assert.Equal("Host Feild Is Empty", f.Toast("tap hostbtn"));
            Assert.StartsWith("== HostPage", phone.Screen());

            phone.Do("type HostEntry " + f.HostAndPort);
            phone.Do("tap hostbtn");
            // On success the property holds the scheme-prefixed address with a trailing slash, the
            // same form the fixture builds for BaseUrl.
            Assert.Equal(f.BaseUrl, Property("host"));
            // The settings icon opens the host page, whose back arrow returns to the login page.
            Assert.StartsWith("== HostPage", phone.Do("tap gotologin"));
            Assert.StartsWith("== LoginPage", phone.Do("tap gotologin"));
        }

        [Fact]
        public async Task SignInChecksFieldsAndPasswordThenKeepsTheSession()
        {
            var phone = f.Phone;
            f.Fresh();
            phone.Do("type HostEntry " + f.HostAndPort);
            phone.Do("tap hostbtn");
            string signIn = "tap " + f.T("admin.ticketapp.signinbtn");
            // The checks run in order: a missing username first, then a missing password, each
            // reported as a toast.
            Assert.Equal(f.T("admin.ticketapp.usernamerequired"), f.Toast(signIn));
            phone.Do("type username jan");
            Assert.Equal(f.T("admin.ticketapp.passwordrequired"), f.Toast(signIn));
            phone.Do("type userpassword wrong");
            // The wrong-password text is asserted literally rather than through T, so it relies on
            // the server's default language.
            Assert.Equal("Onjuiste gebruikersnaam of wachtwoord.", f.Toast(signIn));
            // A failed sign-in stores no token.
            Assert.Null(Property("authtoken"));

            phone.Do("check rememberMeCheckbox");
            phone.Do("type userpassword welkom01");
            string screen = phone.Do(signIn);
            Assert.StartsWith("== HomePage", screen);
            Assert.Contains("TK1001", screen);
            Assert.NotNull(Property("MELNOTOR.AUTH"));
            Assert.NotNull(Property("A.customer"));
            Assert.NotNull(Property("authtokenexpire"));
            // The token in Properties must equal the one the app's service reads back, so both
            // stores agree.
            Assert.Equal(Property("authtoken"), phone.Ui.Invoke(() => new LanroTra.Services.CommonServices().GetToken()?.access_token));
            // The remembered password is kept in the phone's secure storage, not in the Properties.
            Assert.Null(Property("userpassword"));

            // The session survives a restart and is sent with every call.
            phone.Restart();
            Assert.StartsWith("== HomePage", phone.Screen());
            Assert.Contains("TK1001", phone.Screen());

            // Logout ends the session on the server too; the remembered fields fill the login page.
            string token = (string)Property("authtoken");
            phone.Do("menu");
            screen = phone.Do("tap " + f.T("admin.ticketapp.logout"));
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("text=\"jan\"", screen);
            // With remember me on, the password entry comes back filled and shows only masked
            // characters.
            Assert.Contains("Entry[userpassword] placeholder=\"" + f.T("admin.ticketapp.signinpasswordplacehoder") + "\" text=\"********\"", screen);
            Assert.Contains("CheckBox[rememberMeCheckbox] [x]", screen);
            Assert.Null(Property("authtoken"));
            using var client = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Get, f.BaseUrl + "ixteVio_api/Customer/GetLoginCustomerCredentials");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Unauthorized shows the server has revoked the token, not only that the app forgot
            // it.
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.SendAsync(request)).StatusCode);

            // Remember me off: the next start has empty fields.
            phone.Do("check rememberMeCheckbox");
            phone.Do(signIn);
            phone.Do("menu");
            phone.Do("tap " + f.T("admin.ticketapp.logout"));
            phone.Restart();
            Assert.Contains("Entry[username] placeholder=\"" + f.T("admin.ticketapp.signinemailplacehoder") + "\" text=\"\"", phone.Screen());
        }

        [Fact]
        public void LanguagePopupReloadsTheLoginPageInTheChosenLanguageKeepingTheFields()
        {
            var phone = f.Phone;
            f.Fresh();
            phone.Do("type HostEntry " + f.HostAndPort);
            phone.Do("tap hostbtn");
            // The username is typed before the language change so the test can show that the
            // reload keeps it.
            phone.Do("type username petra");
            string screen = phone.Do("tap languageListArea");
            Assert.Contains("== popup LanguagePopUpPage", screen);
            Assert.Contains("ListView[listview] (2 rows)", screen);
            // Picks the second of the two language rows, which reloads the login page in English.
            screen = phone.Do("select listview 1");
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("\"English\"", screen);
            Assert.Contains("text=\"petra\"", screen);
            // T now returns English text, so the app's loaded texts changed too, not only the
            // screen.
            Assert.Equal("Sign in", f.T("admin.ticketapp.signinbtn"));

            // The chosen language survives a restart.
            phone.Restart();
            Assert.Contains("\"English\"", phone.Screen());
            Assert.Contains("Sign in", phone.Screen());

            // With the server gone the languages never arrive; the popup still opens, empty.
            f.Server.StopAsync().GetAwaiter().GetResult();
            // The same id serves as the host page's entry and its back arrow, so two taps return
            // to a freshly built login page while the server is stopped.
            phone.Do("tap gotologin");
            phone.Do("tap gotologin");
            int errors = phone.Errors.Count;
            Assert.Contains("ListView[listview] (0 rows)", phone.Do("tap languageListArea"));
            // The empty popup must not add a phone error.
            Assert.Equal(errors, phone.Errors.Count);
        }

        [Fact]
        public void SignInSendsEachCharactersOwnCode()
        {
            f.Fresh();
            f.Phone.Do("type HostEntry " + f.HostAndPort);
            f.Phone.Do("tap hostbtn");
            // The expected value doubles each character's code and appends "*": j 106 gives 212, é
            // 233 gives 466, and 1 (code 49) gives 98. This is the same scheme the home tests' Api
            // helper sends.
            Assert.Equal("212*466*98*", f.Phone.Ui.Invoke(() => new LanroTra.Views.LoginPage().changeASCII("jé1")));
        }

        [Fact]
        public void ForgotPasswordOpensTheRecoveryAddress()
        {
            f.SignIn();
            f.Phone.Do("menu");
            f.Phone.Do("tap " + f.T("admin.ticketapp.logout"));
            f.Phone.Do("tap " + f.T("admin.ticketapp.gotorecoverypage"));
            // Takes the last "open: " entry in the phone's log; recovery must open the server's
            // base address plus passwordrecovery.
            Assert.Equal("open: " + f.BaseUrl + "passwordrecovery", f.Phone.Log.Last(l => l.StartsWith("open: ")));
        }

        [Fact]
        public void MenuShowsTheEmployeeAndOpensBothLists()
        {
            // Signs in as the second seeded user, whose name and role the menu shows.
            f.SignIn("petra", "welkom02");
            string screen = f.Phone.Do("menu");
            Assert.Contains("\"Petra Jansen\"", screen);
            Assert.Contains("\"Planner\"", screen);
            screen = f.Phone.Do("tap " + f.T("admin.ticketapp.notscheduled"));
            Assert.Contains("TK1007", screen);
            // Each list holds only its own kind of ticket: the unplanned list omits the scheduled
            // one, and the reverse below.
            Assert.DoesNotContain("TK1005", screen);
            f.Phone.Do("menu");
            screen = f.Phone.Do("tap " + f.T("admin.ticketapp.scheduled"));
            Assert.Contains("TK1005", screen);
            Assert.DoesNotContain("TK1007", screen);
        }

        [Fact]
        public void LostConnectionPopupComesWithinATickAndGoesWhenOnline()
        {
            var phone = f.Phone;
            f.SignIn();
            phone.Do("offline");
            // Sleeps 3.5 seconds so the app's periodic connection check can run, then waits for
            // the UI to go idle before reading the screen.
            Thread.Sleep(3500);
            phone.WaitIdle();
            Assert.Contains("== popup LostConnectionPopup", phone.Screen());
            phone.Do("online");
            Thread.Sleep(3500);
            phone.WaitIdle();
            // Going back online removes the popup and leaves the home page showing.
            Assert.StartsWith("== HomePage", phone.Screen());
        }
    }
}
