/*
 * Tests two things against the fixture's server. First, the sweepstake steps stored in the user's
 * cloud storage and the enrol and state URIs built from the server address. Second, a stream
 * created through the TV service for the signed-in account. Both tests rely on the fixture having
 * pointed the service settings at its server and signed in.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.Utilities;
using Ixtelin.Storage;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.SavesAndVR
{
    [Collection("SavesAndVR")]
    public class SweepstakeAndStreamingTests
    {
        private readonly SavesAndVRFixture fixture;

        public SweepstakeAndStreamingTests(SavesAndVRFixture fixture)
        {
            this.fixture = fixture;
        }

        // Init/RefreshSweepstakeStateAsync read the UserConfig model, which Mono can't load (a WPF-typed field):
        // the state query is followed through the code, the steps and the pages are run here.
        [Fact]
        public void SweepstakeStepsAreKeptInTheUsersCloudAndNameTheEnrolPage()
        {
            var service = SweepstakeService.Default;
            // The user profile goes into DataRepository under UserProfile, with the fixture's
            // e-mail as its LoginID.
            DataRepository.Default["UserProfile"] = new UserProfile { LoginID = fixture.Email };
            string uuid = Guid.NewGuid().ToString("N");
            // A new account starts with no step done.
            Assert.False(service.GetConfig().DropboxLinked);

            service.SaveSweepstakeProcedure(true, false);

            // Another machine: nothing local; the steps come from the cloud, and a step once done stays done.
            Directory.Delete(MainStorage.LocalDirectory, true);
            var config = service.GetConfig();
            Assert.True(config.DropboxLinked);
            Assert.False(config.GameSaveSynced);
            // Saving false for the first step leaves it true, as checked next.
            service.SaveSweepstakeProcedure(false, true);
            config = service.GetConfig();
            Assert.True(config.DropboxLinked && config.GameSaveSynced);

            // Each done step appears as 1 in the enrol query, after the uuid.
            Assert.Equal(fixture.Server.BaseAddress + "game-booster-sweepstake/?uuid=" + uuid + "&step1=1&step2=1",
                SweepstakeService.GetSweepstakeEnrollUri(uuid, config.DropboxLinked, config.GameSaveSynced).AbsoluteUri);
            Assert.Equal(fixture.Server.BaseAddress + "?ACT=34&action=kel_sweepstake&uuid=" + uuid,
                SweepstakeService.GetSweepstakeStateUri(uuid).AbsoluteUri);
        }

        [Fact]
        public async Task AStreamIsCreatedForTheSignedInUser()
        {
            var info = await new IxtelinTVStreamingService().FoundStreaming("My stream", "fps", "playing");

            Assert.NotNull(info);
            Assert.False(string.IsNullOrEmpty(info.Key));
            Assert.StartsWith("rtmp://", info.RtmpUrl);
            Assert.EndsWith("/src", info.RtmpUrl);
            // Logging in is checked after a stream has already been created.
            Assert.True(await new IxtelinTVStreamingService().Login());
        }
    }
}
