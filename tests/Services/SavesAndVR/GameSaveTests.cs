/*
 * Tests the game-save services. They look up a game's save paths and registry entries in the save
 * databases through the name mapping, compare save times and copy save folders. They also read the
 * databases installed with the program, keep backup settings and the cloud kind per account in
 * cloud storage, and export and import registry keys. The cloud-setting tests use the fixture's
 * signed-in account and storage folder. The database tests write files at fixed ConstantResource
 * paths and overwrite each other's files, which works because xUnit runs a collection's tests one
 * after another.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.Utilities;
using Ixtelin.Storage;
using Ixtelin.WPF.Library.Helper;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.SavesAndVR
{
    /// <summary>
    /// The save paths of a game from the save databases, and the per-account backup settings kept in the vendor's
    /// cloud (the sign-in stand-in).
    /// </summary>
    [Collection("SavesAndVR")]
    public class GameSaveTests
    {
        private readonly SavesAndVRFixture fixture;

        public GameSaveTests(SavesAndVRFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void SavePathsOfAGameComeFromTheDatabasesThroughItsMappedName()
        {
            // The databases' folder may not exist yet on a fresh machine.
            Directory.CreateDirectory(Path.GetDirectoryName(ConstantResource.GameSavesDatabasePath));
            // Game 7 has two directories, and only one path is expected below, so the entry with
            // %NOWHERE% must be dropped, as no known folder matches it.
            File.WriteAllText(ConstantResource.GameSavesDatabasePath,
                "<GameSaves>" +
                "<GameEntry><ID>7</ID><GameName>Test Game</GameName></GameEntry>" +
                "<GameEntry><ID>8</ID><GameName>Other Game</GameName></GameEntry>" +
                "<Directories><GameID>7</GameID><SpecialPath>%DOCUMENTS%</SpecialPath><Path>My Games/Test Game</Path><DefinedFiles>*.sav</DefinedFiles><ExcludedFiles>*.log</ExcludedFiles></Directories>" +
                "<Directories><GameID>7</GameID><SpecialPath>%NOWHERE%</SpecialPath><Path>x</Path></Directories>" +
                "<Directories><GameID>8</GameID><SpecialPath>%APPDATA%</SpecialPath><Path>Other</Path></Directories>" +
                "<RegistryList><GameID>7</GameID><Hive>HKEY_CURRENT_USER</Hive><Path>Software\\TestGame</Path></RegistryList>" +
                "</GameSaves>");
            // The mapping sends the scanner's name, with its suffix, to the database name Test
            // Game; the lookups below use the scanner name.
            File.WriteAllText(ConstantResource.GameSaveMappingDatabasePath,
                "<Mappings><GameSaveMapping><GameScannerName>Test Game (Steam)</GameScannerName><GameSaveName>Test Game</GameSaveName></GameSaveMapping></Mappings>");

            var paths = GameSaveSyncService.GetGameLocalSavesPath("Test Game (Steam)").ToList();

            var path = Assert.Single(paths);
            Assert.Equal("%DOCUMENTS%", path.SpecialPath);
            // %DOCUMENTS% expands to the Personal folder, and the stored forward slash comes back
            // as a backslash.
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My Games\\Test Game"), path.FullPath);
            Assert.Equal("*.sav", path.DefinedFiles);
            Assert.Equal("*.log", path.ExcludedFiles);
            var registry = Assert.Single(GameSaveSyncService.GetGameRegistryInfo("Test Game (Steam)"));
            // The registry entry's text is the hive and the path joined by a backslash.
            Assert.Equal("HKEY_CURRENT_USER\\Software\\TestGame", registry.ToString());
            // A name found in neither database gives an empty result, not an error.
            Assert.Empty(GameSaveSyncService.GetGameLocalSavesPath("Unknown Game"));
            // A name without a mapping is looked up in the saves database as it stands.
            Assert.Equal("%APPDATA%", Assert.Single(GameSaveSyncService.GetGameLocalSavesPath("Other Game")).SpecialPath);
        }

        [Fact]
        public void ASaveTimeLongAfterTheOtherComparesAsNewer()
        {
            DateTime? saved = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // A result of 1 means the first time is the later one; DateTime.MinValue as the other
            // time makes the gap as large as it can be.
            Assert.Equal(1, saved.DateTimeCompare(DateTime.MinValue));
        }

        [Fact]
        public void ASaveCopyWithAFileLockedByTheGameFails()
        {
            string source = fixture.NewFolder();
            File.WriteAllText(Path.Combine(source, "slot1.sav"), "one");
            File.WriteAllText(Path.Combine(source, "slot2.sav"), "two");

            // FileShare.None holds the file exclusively while DeepCopy runs, so copying it fails
            // and DeepCopy returns false instead of throwing.
            using (new FileStream(Path.Combine(source, "slot2.sav"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.False(GameSaveDirectoryService.DeepCopy(new DirectoryInfo(source), new DirectoryInfo(fixture.NewFolder())));

            // Once the handle is released, the same source copies to a fresh target.
            string target = fixture.NewFolder();
            Assert.True(GameSaveDirectoryService.DeepCopy(new DirectoryInfo(source), new DirectoryInfo(target)));
            Assert.Equal("two", File.ReadAllText(Path.Combine(target, "slot2.sav")));
        }

        [Fact]
        public void TheShippedDatabasesGiveTheSavesOfKnownGames()
        {
            // Writes the databases shipped with the program to their ConstantResource paths,
            // replacing those written by the test above.
            GameSaveSyncService.InstallDatabases();

            var path = Assert.Single(GameSaveSyncService.GetGameLocalSavesPath("Skyrim"));
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My Games\\Skyrim\\Saves"), path.FullPath);
            // DefinedFiles can hold several patterns separated by a bar.
            Assert.Equal("*.plr|*.wld", Assert.Single(GameSaveSyncService.GetGameLocalSavesPath("Terraria")).DefinedFiles);
            // The filter file is installed too and holds at least one entry.
            Assert.NotEmpty(XmlHelper.DeserializeFromFile<GameSaveFilterFiles>(ConstantResource.GameSaveFilterFilePath));
        }

        [Fact]
        public async Task BackupSettingsAndCloudKindAreReadBackFromTheCloud()
        {
            // The two booleans come back below as IsSync and IsSyncWhenGameRun.
            var config = new GameSaveSyncConfig("Space Game", true, false, null);
            Assert.True(await GameSaveIxtelinCloudService.SetIxtelinCloudConfigAsync(config));
            await GameSaveIxtelinCloudService.SetThirdPartCloudKind(GameSaveCloudKind.GoogleDrive);

            // Another machine: nothing local, nothing in memory.
            Directory.Delete(MainStorage.LocalDirectory, true);
            GameSaveIxtelinCloudService._configCollection.Clear();

            Assert.True(await GameSaveIxtelinCloudService.InitIxtelinCloudConfigAsync());
            var read = GameSaveIxtelinCloudService.GetIxtelinCloudConfig("Space Game");
            Assert.NotNull(read);
            Assert.True(read.IsSync);
            Assert.False(read.IsSyncWhenGameRun);
            Assert.Equal(GameSaveCloudKind.GoogleDrive, await GameSaveIxtelinCloudService.GetThirdPartCloudKind());

            // The removal reaches the cloud: after another clear and init, the game has no
            // settings.
            Assert.True(await GameSaveIxtelinCloudService.RemoveIxtelinCloudConfigAsync("Space Game"));
            GameSaveIxtelinCloudService._configCollection.Clear();
            Assert.True(await GameSaveIxtelinCloudService.InitIxtelinCloudConfigAsync());
            Assert.Null(GameSaveIxtelinCloudService.GetIxtelinCloudConfig("Space Game"));
        }

        [Fact]
        public async Task AnAccountWithoutSettingsHasNoCloudKind()
        {
            // The static account is saved and restored in finally, because other tests in the
            // collection read it.
            string account = ConstantResource.CurrentUserAccount;
            try
            {
                ConstantResource.CurrentUserAccount = "nobody-" + Guid.NewGuid().ToString("N");
                // A new account with nothing stored gives NotInit, and initializing its settings
                // still succeeds.
                Assert.Equal(GameSaveCloudKind.NotInit, await GameSaveIxtelinCloudService.GetThirdPartCloudKind());
                Assert.True(await GameSaveIxtelinCloudService.InitIxtelinCloudConfigAsync());
            }
            finally
            {
                ConstantResource.CurrentUserAccount = account;
            }
        }

        [Fact]
        public void RegistryKeysOfAGameTravelThroughAnExportedFile()
        {
            // A random key name under the current user keeps runs apart. A quoted string, a DWORD,
            // binary data and a subkey exercise the export's quoting and value formats.
            string key = "Software\\IxtelinTests\\Game" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var created = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key))
            {
                created.SetValue("Name", "Player \"One\"");
                created.SetValue("Level", 42, Microsoft.Win32.RegistryValueKind.DWord);
                created.SetValue("Blob", new byte[] { 1, 2, 250 }, Microsoft.Win32.RegistryValueKind.Binary);
                using (var sub = created.CreateSubKey("Slots"))
                    sub.SetValue("Last", "3");
            }
            string file = Path.Combine(fixture.NewFolder(), "game.reg");
            Assert.True(RegistryService.ExportResstry("HKEY_CURRENT_USER\\" + key, file));
            // The key is deleted after the export, so the values read below can only come from the
            // import.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(key);

            Assert.True(RegistryService.ImportRegistrySilent(file));

            using (var read = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key))
            {
                Assert.Equal("Player \"One\"", read.GetValue("Name"));
                // The DWORD reads back as an int.
                Assert.Equal(42, read.GetValue("Level"));
                Assert.Equal(new byte[] { 1, 2, 250 }, read.GetValue("Blob"));
                Assert.Equal("3", read.OpenSubKey("Slots").GetValue("Last"));
            }
            // Exporting a key that does not exist returns false.
            Assert.False(RegistryService.ExportResstry("HKEY_CURRENT_USER\\" + key + "\\Missing", file + "2"));
            // The imported key is removed so the test leaves nothing in the registry.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(key);
        }
    }
}
