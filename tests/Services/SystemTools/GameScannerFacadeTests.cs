/*
 * Starts one GameScannerService for the whole class and drives the IxtelinGameScanner façade
 * against it. The fixture picks a free loopback port, publishes it in the
 * IXTELIN_PIPE_<PipeName>_PORT variable for the façade's client and starts the service over a temp
 * root with data and applications folders. Tests scan .desktop entries, add user games, edit their
 * alias, parameters and folder through the façade, and read the results back through a separate
 * GameScannerClient. They also launch shell scripts and check the effects. The scripts are made
 * executable with chmod, so the tests expect a Unix-like host.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ixtelin.GameScannerCommon;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Stubs.GameScannerService;
using Ixtelin.WPF.Library;
using Xunit;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.Evnelia.Tests.Services.SystemTools
{
    /// <summary>The stand-in scanner service, started once: the façade's client connects on first use and stays.</summary>
    public class ScannerServiceFixture : IDisposable
    {
        /// <summary>
        /// A unique temp folder per run; Dispose deletes it with everything the tests wrote.
        /// </summary>
        public string Root { get; private set; }
        public GameScannerService Service { get; private set; }

        public ScannerServiceFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "facade-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "applications"));
            // Binding port 0 lets the OS pick a free port; the listener is stopped at once so the
            // service can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // Set before the service starts and before the façade's client first connects, since
            // the client connects once and stays.
            Environment.SetEnvironmentVariable("IXTELIN_PIPE_" + PipeName + "_PORT", port.ToString());
            Service = new GameScannerService(Path.Combine(Root, "data"), new[] { Path.Combine(Root, "applications") }, port).Start();
        }

        public void Dispose()
        {
            Service.Dispose();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// The "GameScannerPipe" collection runs these tests one at a time, so the shared singleton and
    /// service see one caller.
    /// </summary>
    [Collection("GameScannerPipe")]
    public class GameScannerFacadeTests : IClassFixture<ScannerServiceFixture>
    {
        private readonly ScannerServiceFixture fixture;

        public GameScannerFacadeTests(ScannerServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Writes a /bin/sh script under the root and waits for chmod +x, so the file is executable
        /// before any test launches or scans it.
        /// </summary>
        private string Script(string name, string body)
        {
            string path = Path.Combine(fixture.Root, name);
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            File.SetAttributes(path, FileAttributes.Normal);
            System.Diagnostics.Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        [Fact]
        public void Instance_and_the_singleton_are_one_object()
        {
            Assert.Same(IxtelinGameScanner.Instance, Singleton<IxtelinGameScanner>.Instance);
        }

        [Fact]
        public void A_scan_finds_the_installed_games()
        {
            string exe = Script("scanned.sh", "exit 0");
            // A .desktop entry with Categories=Game in the scanned applications folder, whose Exec
            // points at the script.
            File.WriteAllText(Path.Combine(fixture.Root, "applications", "scanned.desktop"),
                "[Desktop Entry]\nType=Application\nName=Scanned Game\nExec=" + exe + "\nCategories=Game;\n");
            var games = IxtelinGameScanner.Instance.ScanGamesAsync().Result;
            Assert.Contains(games, g => g.DisplayName == "Scanned Game" && g.LaunchExe == exe);
            // The lower-case name still finds "Scanned Game", so this lookup ignores case.
            Assert.True(IxtelinGameScanner.Instance.IsGameExist("scanned game"));
        }

        [Fact]
        public void An_added_game_is_listed_and_its_alias_parameters_and_folder_are_edited()
        {
            string exe = Script("added.sh", "exit 0");
            // Arguments are name, executable, launch parameters "-a", working folder (the root)
            // and null.
            var added = IxtelinGameScanner.Instance.AddUserGame("Added Game", exe, "-a", fixture.Root, null);
            Assert.NotNull(added);
            Assert.Contains(IxtelinGameScanner.Instance.GetAllGames(), g => g.EntryGUID == added.EntryGUID);

            // The façade's edit calls take a GameInfo, so one is built from the returned
            // signature's name, GUID, game id and exe.
            var info = new GameInfo { INFO_DisplayName = added.DisplayName, INFO_EntryGUID = added.EntryGUID, INFO_GameID = added.GameID, INFO_LaunchExe = exe };
            // A separate client reads straight from the service, so the checks see what was
            // stored, not what the façade holds.
            var client = new Ixtelin.GameScannerClient.GameScannerClient();
            Assert.Equal(fixture.Root, client.RzGSC_GET_WorkingDirectory(info));

            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, IxtelinGameScanner.Instance.SetAliasName(info, "My Game"));
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, IxtelinGameScanner.Instance.SetLaunchParams(info, "-b"));
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, IxtelinGameScanner.Instance.SetWorkPath(info, "/tmp"));
            Assert.Equal("My Game", client.RzGSC_GET_Alias(info));
            Assert.Equal("-b", client.RzGSC_GET_UserLaunchParameters(info));
            Assert.Equal("/tmp", client.RzGSC_GET_WorkingDirectory(info));
        }

        [Fact]
        public void An_edited_game_is_read_back_with_its_settings_when_the_list_is_built_again()
        {
            string exe = Script("edited.sh", "exit 0");
            var added = IxtelinGameScanner.Instance.AddUserGame("Edited Game", exe, "-a", fixture.Root, null);
            var info = new GameInfo { INFO_DisplayName = added.DisplayName, INFO_EntryGUID = added.EntryGUID, INFO_GameID = added.GameID, INFO_LaunchExe = exe };
            IxtelinGameScanner.Instance.SetAliasName(info, "Renamed");
            IxtelinGameScanner.Instance.SetLaunchParams(info, "-windowed");
            IxtelinGameScanner.Instance.SetWorkPath(info, "/tmp");

            var listed = IxtelinGameScanner.Instance.GetAllGames().Single(g => g.EntryGUID == added.EntryGUID);
            // The display name stays "Edited Game": the alias is kept apart in the game's
            // settings.
            Assert.Equal("Edited Game", listed.DisplayName);
            var settings = IxtelinGameScanner.Instance.GetGameSettings(listed);
            Assert.Equal("Renamed", settings.ATT_DisplayAlias);
            Assert.Equal("-windowed", settings.ATT_UserLaunchParams);
            Assert.Equal("/tmp", settings.ATT_WorkingDirectory);
        }

        [Fact]
        public void Launching_a_game_starts_its_process_with_the_users_parameters()
        {
            string marker = Path.Combine(fixture.Root, "launched.txt");
            // The script writes its arguments to the marker file, which shows which parameters the
            // launch passed.
            string exe = Script("launch.sh", "echo \"$@\" > " + marker);
            var added = IxtelinGameScanner.Instance.AddUserGame("Launch Game", exe, "-a", null, null);
            var info = new GameInfo { INFO_DisplayName = added.DisplayName, INFO_EntryGUID = added.EntryGUID, INFO_GameID = added.GameID, INFO_LaunchExe = exe };
            IxtelinGameScanner.Instance.SetLaunchParams(info, "-user");

            // The client starts the bare file name with the game's folder as working directory: Windows' shell looks
            // for it there, Mono in the current directory.
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = fixture.Root;
            try
            {
                Assert.True(IxtelinGameScanner.Instance.LaunchGame(added.EntryGUID));
            }
            finally
            {
                // The current directory is process-wide, so it is restored even when the launch
                // assert fails.
                Environment.CurrentDirectory = cwd;
            }
            // A marker of exactly "-user" shows the launch passed the user's parameters and not
            // the "-a" given when the game was added; waits up to 5 s.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(marker) && File.ReadAllText(marker).Trim() == "-user", 5000));
            // An unknown GUID is not launched and gives false.
            Assert.False(IxtelinGameScanner.Instance.LaunchGame(Guid.NewGuid()));

            // A launch URL whose start fails (no handler here) is reported as false, as a failed exe start is.
            var urlGame = new GameSignature { DisplayName = "Url Game", LaunchUrl = "ixtelin-nohandler:play", EntryGUID = Guid.NewGuid() };
            // Added straight through the client, bypassing the façade, with only a launch URL and
            // no exe.
            new Ixtelin.GameScannerClient.GameScannerClient().RzGSC_AddGame2UserGameList(urlGame);
            Assert.False(IxtelinGameScanner.Instance.LaunchGame(urlGame.EntryGUID));
        }
    }
}
