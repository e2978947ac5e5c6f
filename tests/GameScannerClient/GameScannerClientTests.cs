using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ixtelin.GameScannerCommon;
using Ixtelin.Stubs.GameScannerService;
using Xunit;
using static Ixtelin.GameScannerCommon.Common;
using ScannerClient = Ixtelin.GameScannerClient.GameScannerClient;

namespace Ixtelin.Evnelia.Tests.GameScannerClient
{
    /// <summary>GameScannerClient against the stand-in scanner service, on a port of its own per test.</summary>
    [Collection("GameScannerPipe")]
    public class GameScannerClientTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format gives each test instance its own folder, since xUnit builds a new
        /// instance for each test.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "gsc-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Dispose stops these in the order they were added.
        /// </summary>
        private readonly List<IDisposable> running = new List<IDisposable>();

        public GameScannerClientTests()
        {
            // Must exist before StartService, which is given this folder as its only scan
            // directory.
            Directory.CreateDirectory(Path.Combine(root, "applications"));
        }

        public void Dispose()
        {
            // Services stop first, so nothing is still running from the data folder when the
            // recursive delete below removes it.
            running.ForEach(r => r.Dispose());
            Directory.Delete(root, true);
        }

        /// <summary>Points the client's pipe setting at a free port and returns it.</summary>
        private static int UsePort()
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped at once so the
            // service or peer can bind that port itself.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // The variable name is built from PipeName, and setting it again overwrites the
            // earlier port for the whole process.
            Environment.SetEnvironmentVariable("IXTELIN_PIPE_" + PipeName + "_PORT", port.ToString());
            return port;
        }

        private GameScannerService StartService()
        {
            // Data goes under root/data; Start returns the same service, so it can be tracked and
            // returned in one chain.
            var service = new GameScannerService(Path.Combine(root, "data"), new[] { Path.Combine(root, "applications") }, UsePort()).Start();
            running.Add(service);
            return service;
        }

        private void DesktopEntry(string id, string body)
        {
            // Prepends the group header and Type line, so body only supplies keys such as Name,
            // Exec and Categories, each ending in "\n".
            File.WriteAllText(Path.Combine(root, "applications", id + ".desktop"), "[Desktop Entry]\nType=Application\n" + body);
        }

        private static GameInfo InfoOf(GameSignature game)
        {
            // Copies only the identifying fields; the service looks games up by INFO_EntryGUID, as
            // the not-found test shows with a GUID alone.
            return new GameInfo { INFO_DisplayName = game.DisplayName, INFO_EntryGUID = game.EntryGUID, INFO_GameID = game.GameID, INFO_LaunchExe = game.LaunchExe };
        }

        [Fact]
        public void ScanPushesFoundGamesAndTheFinishedListWhichTheLocalListThenHolds()
        {
            // Only this entry lists the Game category, so the editor entry must not show up in
            // either event or the local list.
            DesktopEntry("spacegame", "Name=Space Game\nExec=/usr/games/spacegame --fullscreen %U\nCategories=Game;ArcadeGame;\n");
            DesktopEntry("editor", "Name=Editor\nExec=/usr/bin/editor %F\nCategories=Utility;\n");
            StartService();
            var client = new ScannerClient();
            var found = new List<GameSignature>();
            List<GameSignature> finished = null;
            var done = new ManualResetEventSlim();
            // The payload arrives as the sender, not in the event args; both handlers are attached
            // before StartScan so no event is missed.
            client.RGSSC_GameFoundNotification += (s, e) => found.Add((GameSignature)s);
            client.RGSSC_ScanFinishNotification += (s, e) => { finished = (List<GameSignature>)s; done.Set(); };

            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, client.RzGSC_StartScan());

            // Waits up to ten seconds for the finish event, which also sets finished.
            Assert.True(done.Wait(10000));
            Assert.Equal(new[] { "Space Game" }, found.Select(g => g.DisplayName));
            Assert.Equal(new[] { "Space Game" }, finished.Select(g => g.DisplayName));
            GameSignature local = client.RzGSC_GetLocalGameList().Single();
            // The Exec line "/usr/games/spacegame --fullscreen %U" is split into program and
            // parameters, and the %U field code is not kept.
            Assert.Equal("/usr/games/spacegame", local.LaunchExe);
            Assert.Equal("--fullscreen", local.LaunchParams);
            Assert.Equal("Space Game", client.RzGSC_GetGameSignature(local.EntryGUID).DisplayName);
        }

        [Fact]
        public void UserGamesAreAddedListedAndRemovedWithTheServiceCodes()
        {
            StartService();
            var client = new ScannerClient();
            var game = new GameSignature { DisplayName = "My Game", LaunchExe = "/opt/mygame/run" };

            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, client.RzGSC_AddGame2UserGameList(game));
            // The same signature added twice gives the duplicate code rather than a second entry.
            Assert.Equal(GameScannerErrorCode.GS_USER_LIST_ITEM_FOUND, client.RzGSC_AddGame2UserGameList(game));
            GameSignature listed = client.RzGSC_GetUserGameList().Single();
            Assert.Equal("/opt/mygame/run", listed.LaunchExe);
            // The input had no EntryGUID; the listed copy carries one the service assigned, which
            // removal then uses.
            Assert.NotEqual(Guid.Empty, listed.EntryGUID);

            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, client.RzGSC_RemoveGameInUserGameList(listed));
            Assert.Empty(client.RzGSC_GetUserGameList());
            // A second removal of the same entry reports it as not found.
            Assert.Equal(GameScannerErrorCode.GS_USER_LIST_ITEM_NOT_FOUND, client.RzGSC_RemoveGameInUserGameList(listed));
        }

        [Fact]
        public void EditingAGameStoresAliasLaunchParametersAndWorkingDirectory()
        {
            StartService();
            var client = new ScannerClient();
            client.RzGSC_AddGame2UserGameList(new GameSignature { DisplayName = "My Game", LaunchExe = "/opt/mygame/run" });
            GameInfo info = InfoOf(client.RzGSC_GetUserGameList().Single());

            // All three values are stored against the same INFO_EntryGUID and are read back by the
            // getters below.
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, client.RzGSC_SET_Alias(info, "Mine"));
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, client.RzGSC_SET_UserLaunchParameters(info, "-windowed -w 800"));
            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, client.RzGSC_SET_WorkingDirectory(info, "/opt/mygame/data"));

            Assert.Equal("Mine", client.RzGSC_GET_Alias(info));
            Assert.Equal("-windowed -w 800", client.RzGSC_GET_UserLaunchParameters(info));
            Assert.Equal("/opt/mygame/data", client.RzGSC_GET_WorkingDirectory(info));
            GameSettings settings = client.RzGSC_SETTINGS_GetGameSettings(info);
            Assert.Equal("Mine", settings.ATT_DisplayAlias);
            // The combined settings object carries the alias and the same entry GUID as the info
            // used to set it.
            Assert.Equal(info.INFO_EntryGUID, settings.INFO_EntryGUID);
        }

        [Fact]
        public void AGameTheServiceDoesNotKnowGivesNotFoundNullOrItsCode()
        {
            StartService();
            var client = new ScannerClient();
            // A fresh GUID the service has never seen; each accessor reports that in its own form:
            // an error code, null, a NOT_FOUND state or a null signature.
            var unknown = new GameInfo { INFO_EntryGUID = Guid.NewGuid() };

            Assert.Equal(GameScannerErrorCode.GS_GAME_NOT_FOUND, client.RzGSC_SET_Alias(unknown, "x"));
            Assert.Null(client.RzGSC_GET_Alias(unknown));
            Assert.Equal(GameAttributeState.NOT_FOUND, client.RzGSC_GET_FavoriteState(unknown));
            Assert.Null(client.RzGSC_GetGameSignature(unknown.INFO_EntryGUID));
        }

        [Fact]
        public void ConfigHandsTheGivenMasterListPathToTheService()
        {
            StartService();
            var client = new ScannerClient();
            string master = Path.Combine(root, "Master.xml");
            // A minimal XML document for an empty list, so the file exists when Config checks it.
            File.WriteAllText(master, "<ArrayOfGameSignature/>");

            Assert.Equal(GameScannerErrorCode.GS_SUCCESS, client.RzGSC_Config(master));
            // GetXmlFilename with MASTER_LIST and true hands back the path that was configured.
            Assert.Equal(master, client.GetXmlFilename(GameListType.MASTER_LIST, true));
            // A path to a file that was never written gives the master-list code.
            Assert.Equal(GameScannerErrorCode.GS_MASTER_LIST_NOT_FOUND, client.RzGSC_Config(Path.Combine(root, "none.xml")));
        }

        [Fact]
        public void WithTheServiceGoneARequestGivesTheServiceCodeAndTheNextReconnects()
        {
            GameScannerService first = StartService();
            var client = new ScannerClient();
            // The client is built while the first service is up; that service is then disposed
            // before any request is made.
            first.Dispose();

            // The request after the service is gone yields the service-unavailable code instead of
            // throwing.
            Assert.Equal(GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE, client.RzGSC_StartScan());

            // A new service on a new port; the next request succeeds with an empty user list, so
            // the client connects again.
            StartService();
            Assert.Empty(client.RzGSC_GetUserGameList());
        }

        [Fact]
        public void ABadReplyBecomesTheFailureValue()
        {
            // A peer that sends each request back as it came, and answers the local list with text that is no list.
            running.Add(new PipeServer(UsePort(), request =>
            {
                // The command ID is a 16-bit value at PKT_CMDID_LOC; any request other than the
                // local-list one is sent back unchanged.
                if ((RzGSPacketCmdID)BitConverter.ToUInt16(request, PKT_CMDID_LOC) != RzGSPacketCmdID.GS_GET_LGL)
                    return request;
                // Header plus seven data bytes, matching the length field of 7: the first four
                // data bytes stay zero, then '<' and two zero bytes, which is not a readable list.
                byte[] reply = new byte[PKT_HEADER_LENGTH + 4 + 3];
                reply[PKT_TYPE_LOC] = (byte)RzGSPacketType.GS_TYPE_RESPONSE;
                BitConverter.GetBytes((ushort)RzGSPacketCmdID.GS_GET_LGL).CopyTo(reply, PKT_CMDID_LOC);
                BitConverter.GetBytes((uint)7).CopyTo(reply, PKT_LENGTH_LOC);
                reply[PKT_DATA_LOC + 4] = (byte)'<';
                return reply;
            }));
            var client = new ScannerClient();

            // An echoed request is not a response, and the client reports it with the
            // service-unavailable code.
            Assert.Equal(GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE, client.RzGSC_StartScan());
            Assert.Equal(GameAttributeState.RzGSC_ATTRIBUTE_STATE_ERROR, client.RzGSC_GET_FavoriteState(new GameInfo()));
            // The unreadable local-list reply comes back as null.
            Assert.Null(client.RzGSC_GetLocalGameList());
        }

        [Fact]
        public void AnUpdateCheckingCompleteEventCarriesItsGameCount()
        {
            // An echo peer is enough: StartScan just makes the client connect so that Push has a
            // connection to write to.
            var peer = new PipeServer(UsePort(), request => request);
            running.Add(peer);
            var client = new ScannerClient();
            client.RzGSC_StartScan();
            object count = null;
            var done = new ManualResetEventSlim();
            client.RGSSC_UpdateCheckingCompleteNotification += (s, e) => { count = s; done.Set(); };

            // An event packet with a four-byte data length holding the int 3.
            byte[] packet = new byte[PKT_HEADER_LENGTH + 4];
            packet[PKT_TYPE_LOC] = (byte)RzGSPacketType.GS_TYPE_EVENT;
            BitConverter.GetBytes((ushort)RzGSPacketCmdID.GS_UPDATE_CHECKING_COMPLETE_EVENT).CopyTo(packet, PKT_CMDID_LOC);
            BitConverter.GetBytes((uint)4).CopyTo(packet, PKT_LENGTH_LOC);
            BitConverter.GetBytes(3).CopyTo(packet, PKT_DATA_LOC);
            peer.Push(packet);

            Assert.True(done.Wait(10000));
            // The count arrives boxed as the sender, so it is compared as an object holding 3.
            Assert.Equal(3, count);
        }
    }
}
