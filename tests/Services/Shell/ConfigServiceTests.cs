using System;
using System.IO;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.System;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.Shell
{
    // S7: the settings the program keeps in its config file
    [Collection("Shell")]
    public class ConfigServiceTests
    {
        [Fact]
        public async Task SavedAppConfigIsReadBackAndABrokenFileReadsAsDefaults()
        {
            var saved = new AppConfig
            {
                StartWithWindows = true,
                MinimizeToSystemTray = true,
                AutoSignIn = true,
                UserAccount = "someone@mail.test",
                AppRunTimes = 7,
                AppVersion = "5.2.0.100",
                LatestAvroUploadTimeUtc = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc)
            };
            await ConfigService.SaveAppConfigAsync(saved);
            AppConfig read = await ConfigService.ReadAppConfigAsync();

            Assert.Equal(saved, read);
            Assert.Equal(saved.LatestAvroUploadTimeUtc, read.LatestAvroUploadTimeUtc);

            File.WriteAllText(ConstantResource.AppConfigFilePath, "<AppConfig><AppRunTimes>");
            AppConfig broken = await ConfigService.ReadAppConfigAsync();
            Assert.Equal(0, broken.AppRunTimes);
            Assert.Null(broken.UserAccount);
        }
    }
}
