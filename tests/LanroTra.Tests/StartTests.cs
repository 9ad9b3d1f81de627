// First start of the app on a fresh phone: host page, connect to the server, login page in the
// server's texts, and a restart that remembers the host.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace LanroTra.Tests
{
    [Collection("phone")]
    public sealed class StartTests
    {
        private readonly PhoneFixture f;

        public StartTests(PhoneFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public async Task FreshInstallShowsHostPageThenConnectLeadsToLoginAndRestartKeepsIt()
        {
            var phone = f.Phone;
            int errorsBefore = phone.Errors.Count;
            f.Fresh();
            Assert.StartsWith("== HostPage", phone.Screen());

            phone.Do("type HostEntry " + f.HostAndPort);
            string screen = phone.Do("tap hostbtn");
            Assert.StartsWith("== LoginPage", screen);

            // The login page shows the server's own texts (the language asked for by default, 3), no raw keys.
            var texts = JsonSerializer.Deserialize<Dictionary<string, string>>(
                await f.Get("ivision_api/InstalltionAPI/GetLocalizList/?languageId=3&resourceName=admin.ticketapp"));
            Assert.Contains(texts["admin.ticketapp.signinbtn"], screen);
            Assert.DoesNotContain("admin.ticketapp.", screen);

            phone.Restart();
            screen = phone.Screen();
            Assert.StartsWith("== LoginPage", screen);
            Assert.DoesNotContain("admin.ticketapp.", screen);
            Assert.Empty(phone.Errors.Skip(errorsBefore));
        }
    }
}
