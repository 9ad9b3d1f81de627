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

        public async Task InitializeAsync()
        {
            Server = TicketServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await Server.StartAsync();
            var url = new Uri(Server.Urls.First());
            BaseUrl = url.GetLeftPart(UriPartial.Authority) + "/";
            HostAndPort = url.Host + ":" + url.Port;
            DataDir = Path.Combine(Path.GetTempPath(), "lanrotra-tests-" + Guid.NewGuid().ToString("N"));
            Phone = Phone.Start(DataDir);
        }

        public async Task DisposeAsync()
        {
            Phone?.Stop();
            if (Server != null)
                await Server.StopAsync();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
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
