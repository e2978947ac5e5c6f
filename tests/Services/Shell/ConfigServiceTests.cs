/*
 * Tests how ConfigService saves and reads the program settings file and the per-user profile, and
 * how UtilityHelper registers autorun in the registry. The profile tests switch
 * ConstantResource.CurrentUserAccount to a fresh address, so they work in a folder that doesn't
 * exist yet, and restore the account in finally.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Microsoft.Win32;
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
            // The date is also compared on its own, so this check doesn't depend on how
            // AppConfig's equality is defined.
            Assert.Equal(saved.LatestAvroUploadTimeUtc, read.LatestAvroUploadTimeUtc);

            // A file cut off in the middle of the XML reads back as a default AppConfig rather
            // than throwing.
            File.WriteAllText(ConstantResource.AppConfigFilePath, "<AppConfig><AppRunTimes>");
            AppConfig broken = await ConfigService.ReadAppConfigAsync();
            Assert.Equal(0, broken.AppRunTimes);
            Assert.Null(broken.UserAccount);
        }

        [Fact]
        public void StartWithTheSystemRegistersTheBuiltProgramWithAutorun()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ixtelin.GameBooster.exe");
            try
            {
                Assert.True(UtilityHelper.StartWithWindows(true));

                // The value is read straight from the machine-wide Run key: the built program's
                // path followed by -autorun.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                {
                    Assert.Equal(exe + " -autorun", key.GetValue("IxtelinCortex"));
                }
                Assert.True(UtilityHelper.IsStartWithWindow());
            }
            finally
            {
                // Autorun is switched off in finally so a failed assert doesn't leave it on; the
                // last assert checks that the switch-off worked.
                UtilityHelper.StartWithWindows(false);
            }
            Assert.False(UtilityHelper.IsStartWithWindow());
        }

        [Fact]
        public async Task ANewUsersProfileIsSavedIntoTheFolderItCreates()
        {
            string account = ConstantResource.CurrentUserAccount;
            ConstantResource.CurrentUserAccount = "new-" + Guid.NewGuid().ToString("N") + "@mail.test";
            try
            {
                // The fresh account's folder doesn't exist yet, so saving has to create it.
                Assert.False(Directory.Exists(ConstantResource.CurrentUserConfigDirectory));

                await ConfigService.SaveUserProfileAsync(new UserProfile { Nickname = "first start" });

                Assert.Equal("first start", (await ConfigService.ReadUserProfileAsync()).Nickname);
                Directory.Delete(ConstantResource.CurrentUserConfigDirectory, true);
            }
            finally
            {
                ConstantResource.CurrentUserAccount = account;
            }
        }

        [Fact]
        public async Task AProfileThatCannotBeWrittenIsReportedAsNotSaved()
        {
            string account = ConstantResource.CurrentUserAccount;
            ConstantResource.CurrentUserAccount = "new-" + Guid.NewGuid().ToString("N") + "@mail.test";
            try
            {
                // A file at the folder's path stops the folder from being created, so saving
                // reports false instead of throwing. The file is removed afterwards.
                File.WriteAllText(ConstantResource.CurrentUserConfigDirectory, "a file where the user's folder goes");

                Assert.False(await ConfigService.SaveUserProfileAsync(new UserProfile { Nickname = "lost" }));
                File.Delete(ConstantResource.CurrentUserConfigDirectory);
            }
            finally
            {
                ConstantResource.CurrentUserAccount = account;
            }
        }
    }
}
