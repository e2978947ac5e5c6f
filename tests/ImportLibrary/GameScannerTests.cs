/*
 * Tests GameManageController's game scan over freedesktop desktop entries. xUnit builds a new
 * instance for each test, so each test gets its own scratch folder, controller and environment.
 * XDG_DATA_HOME points at the scratch share folder and XDG_DATA_DIRS at a folder that does not
 * exist, so only the entries a test writes are found; Dispose restores both variables. The tests
 * cover which entries count as games and how Exec is split, the difference between a fresh scan
 * and the last kept one, games added by hand, editing a scanned game, and a local list that leaves
 * out known launch files.
 */
using System;
using System.IO;
using System.Linq;
using Ixtelin.Evnelia.ImportLibrary;
using Xunit;

namespace Ixtelin.Evnelia.Tests.ImportLibrary
{
    public class GameScannerTests : IDisposable
    {
        private readonly string _dir = NativeTestHelper.NewDirectory();
        /// <summary>
        /// The old values are kept so Dispose can put them back for later tests.
        /// </summary>
        private readonly string _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly string _oldDataDirs = Environment.GetEnvironmentVariable("XDG_DATA_DIRS");
        private readonly GameManageController _controller = new GameManageController();

        public GameScannerTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "share", "applications"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_dir, "share"));
            // The "none" folder is never created, which hides the system-wide entries.
            Environment.SetEnvironmentVariable("XDG_DATA_DIRS", Path.Combine(_dir, "none"));
            // Config and user paths are inside the scratch folder and do not exist yet.
            Assert.Equal(NativeOperateResult.Success, _controller.InitModule(Path.Combine(_dir, "config"), Path.Combine(_dir, "user"), path => { }));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_DIRS", _oldDataDirs);
        }

        private string WriteDesktopEntry(string id, string name, string categories)
        {
            string path = Path.Combine(_dir, "share", "applications", id + ".desktop");
            // Exec holds the launch file, one argument and the %U field code; the tests expect the
            // file and "--fullscreen" split apart, with %U dropped.
            File.WriteAllText(path, "[Desktop Entry]\nType=Application\nName=" + name + "\nExec=/usr/games/" + id + " --fullscreen %U\nPath=/usr/games\nCategories=" + categories + "\n");
            return path;
        }

        [Fact]
        public void ScanFindsTheInstalledGamesAndKeepsTheLastScan()
        {
            string quake = WriteDesktopEntry("quake", "Quake", "Game;ActionGame;");
            WriteDesktopEntry("editor", "Editor", "Utility;");

            // false asks for a fresh scan; only the entry in the Game category is expected, with
            // its second category, ActionGame, as the genre.
            var scan = _controller.GetGames(false);

            Assert.Equal(NativeOperateResult.Success, scan.Item1);
            var game = Assert.Single(scan.Item2);
            Assert.Equal("Quake", game.Name);
            Assert.Equal("/usr/games/quake", game.LaunchFile);
            Assert.Equal("--fullscreen", game.Param);
            Assert.Equal("/usr/games", game.WorkPath);
            Assert.Equal("ActionGame", game.Genre);
            Assert.False(game.IsUserGame);

            File.Delete(quake);
            // With the entry gone, true still returns the kept game with the same GUID, while
            // false scans again and finds nothing.
            Assert.Equal(game.GUID, Assert.Single(_controller.GetGames(true).Item2).GUID);
            Assert.Empty(_controller.GetGames(false).Item2);
        }

        [Fact]
        public void AGameAddedByHandIsKeptOnceAndItsFileInfoRead()
        {
            string exe = Path.Combine(_dir, "Doom II.exe");
            File.WriteAllText(exe, "MZ");

            // The name is the file name without its extension, and WorkPath is its folder.
            var info = _controller.GetFileBasicInfo(exe);
            Assert.Equal(NativeOperateResult.Success, info.Item1);
            Assert.Equal("Doom II", info.Item2[0].Name);
            Assert.Equal(_dir, info.Item2[0].WorkPath);
            Assert.Equal(NativeOperateResult.FileNotExist, _controller.GetFileBasicInfo(exe + ".gone").Item1);

            var added = _controller.AddGame(exe);
            Assert.Equal(NativeOperateResult.Success, added.Item1);
            Assert.True(added.Item2.IsUserGame);
            // Adding the same file again answers Exist and hands back the first game's GUID, and
            // only one game is listed.
            var again = _controller.AddGame(exe);
            Assert.Equal(NativeOperateResult.Exist, again.Item1);
            Assert.Equal(added.Item2.GUID, again.Item2.GUID);
            Assert.Equal(exe, Assert.Single(_controller.GetGames(false).Item2).LaunchFile);
        }

        [Fact]
        public void EditingAScannedGameMakesAUserCopyUnderANewId()
        {
            WriteDesktopEntry("tetris", "Tetris", "Game;");
            string id = _controller.GetGames(false).Item2.Single().GUID;
            string newId = id;

            // newId is passed by ref and receives the id of the user copy, which must differ from
            // the scanned game's id.
            Assert.Equal(NativeOperateResult.Success, _controller.UpdateGameInfo(ref newId, "Name", "Tetris 99"));

            Assert.NotEqual(id, newId);
            var copy = _controller.GetGames(true).Item2.Single(g => g.GUID == newId);
            Assert.Equal("Tetris 99", copy.Name);
            Assert.True(copy.IsUserGame);
            // Size is not an editable field and answers InvalidField.
            Assert.Equal(NativeOperateResult.InvalidField, _controller.UpdateGameInfo(ref newId, "Size", "1"));
        }

        [Fact]
        public void LocalListLeavesOutTheKnownGames()
        {
            WriteDesktopEntry("quake", "Quake", "Game;");
            WriteDesktopEntry("editor", "Editor", "Utility;");
            var known = new ValuesCollection();
            known.Values.Add("/usr/games/quake");

            // The known launch files are passed as XML serialised from a ValuesCollection.
            var local = _controller.GetLocalGamesList(Ixtelin.WPF.Library.Helper.XmlHelper.Serialize(known));

            Assert.Equal(NativeOperateResult.Success, local.Item1);
            // Only Editor is expected: Quake is left out because its launch file is in the known
            // list.
            Assert.Equal("Editor", Assert.Single(local.Item2).Name);
        }
    }
}
