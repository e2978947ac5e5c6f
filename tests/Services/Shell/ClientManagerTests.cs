/*
 * Checks ClientManagerRemoteService against the shell server: the list of client types, one
 * client's record with its installer verified by MD5, the UI config text, and the failure for a
 * type the server doesn't serve.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.ClientManager.Remote;
using Ixtelin.Evnelia.Services.ClientManager.Remote.Models;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.Shell
{
    /// <summary>
    /// The client manager's remote service against the stand-in server (ClientManagerService holds Client, which
    /// has a WPF field Mono can't load: its remote service is what loads here).
    /// </summary>
    [Collection("Shell")]
    public class ClientManagerTests : IClassFixture<ShellFixture>
    {
        /// <summary>
        /// Taking ShellFixture makes xUnit set up the server and settings first; the body has
        /// nothing else to do.
        /// </summary>
        public ClientManagerTests(ShellFixture fixture)
        {
        }

        [Fact]
        public async Task ListsTheClientsAndDownloadsAnInstallerMatchingItsMD5()
        {
            var remote = new ClientManagerRemoteService();

            string[] clientTypes = (await remote.GetClientTypesAsync()).ToArray();
            Assert.Equal(new[] { "Steam", "Origin" }, clientTypes);

            RemoteClient client = await remote.GetClientAsync("Origin", CultureInfo.InstalledUICulture.ToCultureName());
            Assert.Equal("Origin", client.Distributor);
            Assert.Equal(1, client.DetectMode);
            byte[] setup;
            using (var http = new HttpClient())
            {
                setup = await http.GetByteArrayAsync(client.DownUrl);
            }
            using (MD5 md5 = MD5.Create())
            {
                // The digest is written as lowercase hex, two digits per byte, to match the MD5
                // text the server sent.
                Assert.Equal(client.MD5, string.Concat(md5.ComputeHash(setup).Select(b => b.ToString("x2"))));
            }

            RemoteConfig config = await remote.GetClientsUIConfigAsync(RemoteClientUIConfigTypes.Password);
            Assert.Equal(RemoteCodes.Success, config.Code);
            Assert.Contains("[Origin]", config.CustomUI);
        }

        [Fact]
        public async Task AClientTheServerDoesNotServeFailsWithItsCode()
        {
            var remote = new ClientManagerRemoteService();

            // ThrowsAsync<Exception> requires exactly Exception, not a subclass, so the failure
            // must be a plain Exception whose message carries the server's code.
            Exception e = await Assert.ThrowsAsync<Exception>(() => remote.GetClientAsync("NoSuchPlatform", "en"));

            Assert.Contains("Code:-2", e.Message);
        }
    }
}
