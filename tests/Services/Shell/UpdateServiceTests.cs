using System.Threading.Tasks;
using Ixtelin.Emily.Common;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Stubs.Servers;
using Ixtelin.UpdateClient;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.Shell
{
    [Collection("Shell")]
    public class UpdateServiceTests : IClassFixture<ShellFixture>
    {
        private readonly ShellFixture fixture;

        public UpdateServiceTests(ShellFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public async Task TheCheckReportsOnlyAReleaseNewerThanTheProgram()
        {
            Singleton<RzUpdate>.Instance.ServerAddress = fixture.Server.BaseAddress;
            var releases = fixture.Server.Area<UpdateArea>();
            // the program is 5.2.0.100 (ShellFixture): an older release is no update
            releases.Publish("GameBooster2", new UpdateArea.Release { version = "5.1.0.0" });
            IxtelinUpdateService service = IxtelinUpdateService.Instance;

            // each check waits 15 s before it asks: the second is started 5 s after the first, so it asks after
            // the newer release below is published
            Task<bool> first = service.CheckHasUpdateAsync();
            await Task.Delay(5000);
            Task<bool> second = service.CheckHasUpdateAsync();
            Assert.False(await first);
            Assert.False(service.HasNewVersion);

            releases.Publish("GameBooster2", new UpdateArea.Release { version = "5.3.0.0", releaseNotes = "Faster boost." });
            Assert.True(await second);
            Assert.Equal("5.3.0.0", service.NewVersion);
        }
    }
}
