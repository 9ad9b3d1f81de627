// The tests' phone and server: the ticket server's stand-in runs in-process on a free loopback port,
// and one headless phone (the Device) runs the app on a fresh data folder. Forms keeps its state in
// statics, so every test shares this one phone and runs in the one collection below, one at a time.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using HeadlessDevice;
using Microsoft.AspNetCore.Builder;
using TicketServerStub;
using Xunit;

namespace LanroTra.Tests
{
    public sealed class PhoneFixture : IAsyncLifetime
    {
        public WebApplication Server { get; private set; }

        // The server's address as the app's Properties keep it: "http://127.0.0.1:port/".
        public string BaseUrl { get; private set; }

        // What a user types on the host page: host:port, no scheme (the app prepends http://).
        public string HostAndPort { get; private set; }

        public Phone Phone { get; private set; }

        public string DataDir { get; private set; }

        public Task InitializeAsync()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "lanrotra-tests-" + Guid.NewGuid().ToString("N"));
            Phone = Phone.Start(DataDir);
            return Task.CompletedTask;
        }

        // A new server in the seed's state and a new install of the app on the phone: the host page.
        public void Fresh()
        {
            Server?.StopAsync().GetAwaiter().GetResult();
            Server = TicketServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            Server.StartAsync().GetAwaiter().GetResult();
            var url = new Uri(Server.Urls.First());
            BaseUrl = url.GetLeftPart(UriPartial.Authority) + "/";
            HostAndPort = url.Host + ":" + url.Port;
            Phone.Restart(wipe: true);
        }

        public async Task DisposeAsync()
        {
            Phone?.Stop();
            if (Server != null)
                await Server.StopAsync();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        // A fresh server and app that connects and signs in: answers the screen after the sign-in tap.
        public string SignIn(string user = "jan", string password = "welkom01")
        {
            Fresh();
            Phone.Do("type HostEntry " + HostAndPort);
            Phone.Do("tap hostbtn");
            Phone.Do("type username " + user);
            Phone.Do("type userpassword " + password);
            return Phone.Do("tap " + T("admin.ticketapp.signinbtn"));
        }

        // The app's text for a key, in the language it has loaded.
        public string T(string key) => Phone.Ui.Invoke(() => LanroTra.Localization.Localization.GetString(key));

        // Runs a command and answers the last toast it showed, or null.
        public string Toast(string command)
        {
            int seen = Phone.Log.Count;
            Phone.Do(command);
            return Phone.Log.Skip(seen).LastOrDefault(l => l.StartsWith("toast: "))?.Substring("toast: ".Length);
        }

        // GETs a path of the server directly (not through the app), e.g. to learn the texts it serves.
        public async Task<string> Get(string path)
        {
            using var client = new HttpClient();
            return await client.GetStringAsync(BaseUrl + path);
        }
    }

    [CollectionDefinition("phone")]
    public sealed class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }
}
