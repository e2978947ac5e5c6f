// Stand-in for the game scanner service (a separate Windows service in the product). It answers the
// requests of Ixtelin.GameScannerClient on the pipe Common.PipeName with the packets of Common, keeps the
// local game list (found by scanning XDG desktop entries), the user game list and the per-game settings in
// XML files of its data folder, and pushes the scan-finished, game-found and list/settings update events.
// Reply data: the GameScannerErrorCode as Int32, then the answer (DataContract XML, UTF-16 text, Int32 or
// DateTime.ToBinary), as the client's handlers read it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Ixtelin.GameScannerCommon;
using Ixtelin.ServiceCommon;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.Stubs.GameScannerService
{
    public class GameScannerService : IDisposable
    {
        private readonly object gate = new object();
        private readonly List<string> applicationDirectories;
        private readonly int requestedPort;
        private PipeServer server;
        private List<GameSignature> localGames = new List<GameSignature>();
        private List<GameSignature> userGames = new List<GameSignature>();
        private List<GameSettings> settings = new List<GameSettings>();
        private GameLastPlayedInfo lastPlayed = new GameLastPlayedInfo();
        private readonly Dictionary<AppName, string> userIds = new Dictionary<AppName, string>();
        private string masterListPath;
        private int updateFrequency;
        private Thread scanThread;
        private volatile bool stopScan;

        /// <summary>
        /// dataDirectory holds the list files; applicationDirectories are scanned for desktop entries (null: the
        /// XDG folders); port 0 takes the pipe's setting.
        /// </summary>
        public GameScannerService(string dataDirectory, IEnumerable<string> applicationDirectories = null, int port = 0)
        {
            DataDirectory = dataDirectory;
            this.applicationDirectories = (applicationDirectories ?? DesktopEntries.DefaultDirectories()).ToList();
            requestedPort = port;
        }

        public string DataDirectory { get; private set; }

        public int Port { get { return server.Port; } }

        public GameScannerService Start()
        {
            Directory.CreateDirectory(DataDirectory);
            localGames = Load<List<GameSignature>>(ListPath(GameListType.LOCAL_LIST)) ?? localGames;
            userGames = Load<List<GameSignature>>(ListPath(GameListType.USER_LIST)) ?? userGames;
            settings = Load<List<GameSettings>>(ListPath(GameListType.SETTINGS_LIST)) ?? settings;
            lastPlayed = Load<GameLastPlayedInfo>(ListPath(GameListType.HISTORY_LIST)) ?? lastPlayed;
            server = new PipeServer(requestedPort != 0 ? requestedPort : PipeEndpoint.GetPort(PipeName), Serve);
            return this;
        }

        /// <summary>Lets a running scan end and waits for it.</summary>
        public void WaitForScan()
        {
            Thread scan = scanThread;
            if (scan != null)
                scan.Join();
        }

        public void Dispose()
        {
            stopScan = true;
            WaitForScan();
            if (server != null)
                server.Dispose();
        }

        #region files
        private string ListPath(GameListType type)
        {
            switch (type)
            {
                case GameListType.MASTER_LIST: return masterListPath ?? Path.Combine(DataDirectory, "MasterGameList.xml");
                case GameListType.LOCAL_LIST: return Path.Combine(DataDirectory, "LocalGameList.xml");
                case GameListType.USER_LIST: return Path.Combine(DataDirectory, "UserGameList.xml");
                case GameListType.SETTINGS_LIST: return Path.Combine(DataDirectory, "GameSettingsList.xml");
                default: return Path.Combine(DataDirectory, "GameHistoryList.xml");
            }
        }

        private static T Load<T>(string path) where T : class
        {
            return File.Exists(path) ? DeserializeBytes2Object(typeof(T), File.ReadAllBytes(path)) as T : null;
        }

        private static void Save(string path, object value)
        {
            File.WriteAllBytes(path, SerializeObject2Bytes(value.GetType(), value));
        }
        #endregion

        #region packets
        private static byte[] Packet(RzGSPacketType type, RzGSPacketCmdID cmdID, byte[] data)
        {
            byte[] packet = new byte[PKT_HEADER_LENGTH + data.Length];
            packet[PKT_TYPE_LOC] = (byte)type;
            BitConverter.GetBytes((ushort)cmdID).CopyTo(packet, PKT_CMDID_LOC);
            BitConverter.GetBytes((uint)data.Length).CopyTo(packet, PKT_LENGTH_LOC);
            data.CopyTo(packet, PKT_DATA_LOC);
            return packet;
        }

        private void Push(RzGSPacketCmdID cmdID, object payload)
        {
            server.Push(Packet(RzGSPacketType.GS_TYPE_EVENT, cmdID, SerializeObject2Bytes(payload.GetType(), payload)));
        }

        private static byte[] Reply(GameScannerErrorCode code, byte[] answer = null)
        {
            answer = answer ?? new byte[0];
            byte[] data = new byte[4 + answer.Length];
            BitConverter.GetBytes((int)code).CopyTo(data, 0);
            answer.CopyTo(data, 4);
            return data;
        }

        private static byte[] Ok(byte[] answer) { return Reply(GameScannerErrorCode.GS_SUCCESS, answer); }
        private static byte[] Ok(object value) { return Ok(SerializeObject2Bytes(value.GetType(), value)); }
        private static byte[] Ok(string text) { return Ok(Encoding.Unicode.GetBytes(text ?? "")); }
        private static byte[] Ok(int value) { return Ok(BitConverter.GetBytes(value)); }
        private static byte[] Ok(DateTime time) { return Ok(BitConverter.GetBytes(time.ToBinary())); }
        private static byte[] State(GameSignature game, Func<bool> state) { return Ok(game == null ? (int)GameAttributeState.NOT_FOUND : state() ? 1 : 0); }

        private static T Read<T>(byte[] data) { return (T)DeserializeBytes2Object(typeof(T), data); }
        private static string Text(byte[] data, int offset = 0) { return Encoding.Unicode.GetString(data, offset, data.Length - offset); }
        #endregion

        /// <summary>Answers one request packet with its response packet.</summary>
        private byte[] Serve(byte[] packet)
        {
            RzGSPacketCmdID cmdID = packet.Length >= PKT_HEADER_LENGTH ? (RzGSPacketCmdID)BitConverter.ToUInt16(packet, PKT_CMDID_LOC) : 0;
            byte[] reply;
            if (packet.Length < PKT_HEADER_LENGTH || packet[PKT_TYPE_LOC] != (byte)RzGSPacketType.GS_TYPE_REQUEST
                || BitConverter.ToUInt32(packet, PKT_LENGTH_LOC) != packet.Length - PKT_HEADER_LENGTH)
            {
                reply = Reply(GameScannerErrorCode.GS_BAD_INFO);
            }
            else
            {
                byte[] data = new byte[packet.Length - PKT_HEADER_LENGTH];
                Array.Copy(packet, PKT_DATA_LOC, data, 0, data.Length);
                try
                {
                    lock (gate)
                        reply = Handle(cmdID, data);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("GameScannerService: " + cmdID + " failed: " + ex.Message);
                    reply = Reply(GameScannerErrorCode.GS_FAILED);
                }
            }
            return Packet(RzGSPacketType.GS_TYPE_RESPONSE, cmdID, reply);
        }

        private byte[] Handle(RzGSPacketCmdID cmdID, byte[] data)
        {
            switch (cmdID)
            {
                case RzGSPacketCmdID.GS_CONFIG:
                    masterListPath = Environment.ExpandEnvironmentVariables(Text(data));
                    return Reply(File.Exists(masterListPath) ? GameScannerErrorCode.GS_SUCCESS : GameScannerErrorCode.GS_MASTER_LIST_NOT_FOUND);
                case RzGSPacketCmdID.GS_CONFIG_SET_USER:
                    userIds[(AppName)BitConverter.ToInt32(data, 0)] = Text(data, 4);
                    return Reply(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_START_SCAN:
                case RzGSPacketCmdID.GS_START_EXT_SCAN:
                    return Reply(StartScan());
                case RzGSPacketCmdID.GS_STOP_SCAN:
                    if (scanThread == null)
                        return Reply(GameScannerErrorCode.GS_SCAN_IDLE);
                    stopScan = true;
                    return Reply(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_DISABLE_UPDATE:
                    updateFrequency = 0;
                    return Reply(GameScannerErrorCode.GS_UPDATE_DISABLED);
                case RzGSPacketCmdID.GS_ENABLE_UPDATE:
                    int frequency = BitConverter.ToInt32(data, 0);
                    if (frequency <= 0)
                        return Reply(GameScannerErrorCode.GS_BAD_INFO);
                    updateFrequency = frequency;
                    return Reply(GameScannerErrorCode.GS_UPDATE_ENABLED);
                case RzGSPacketCmdID.GS_GETMASTERGAMELISTVERSION:
                case RzGSPacketCmdID.GS_GETMASTERGAMELISTEXTVERSION:
                    string master = ListPath(GameListType.MASTER_LIST);
                    if (cmdID == RzGSPacketCmdID.GS_GETMASTERGAMELISTEXTVERSION)
                        master = Path.Combine(Path.GetDirectoryName(master), Path.GetFileNameWithoutExtension(master) + "Ext.xml");
                    if (!File.Exists(master))
                        return Reply(GameScannerErrorCode.GS_MASTER_LIST_NOT_FOUND);
                    return Ok(File.GetLastWriteTimeUtc(master).ToString("yyyyMMddHHmmss"));

                case RzGSPacketCmdID.GS_GET_LGL:
                    return Ok(localGames);
                case RzGSPacketCmdID.GS_GET_UGL:
                    return Ok(userGames);
                case RzGSPacketCmdID.GS_ADD_GAME_TO_UGL:
                    return Reply(AddUserGame(Read<GameSignature>(data)));
                case RzGSPacketCmdID.GS_REMOVE_GAME_IN_UGL:
                case RzGSPacketCmdID.GS_REMOVE_GAME_IN_LGL:
                    bool user = cmdID == RzGSPacketCmdID.GS_REMOVE_GAME_IN_UGL;
                    GameSignature removed = Read<GameSignature>(data);
                    if ((user ? userGames : localGames).RemoveAll(g => g.EntryGUID == removed.EntryGUID) == 0)
                        return Reply(user ? GameScannerErrorCode.GS_USER_LIST_ITEM_NOT_FOUND : GameScannerErrorCode.GS_LOCAL_LIST_ITEM_NOT_FOUND);
                    ListChanged(user ? GameListType.USER_LIST : GameListType.LOCAL_LIST);
                    return Reply(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_CLEAR_UGL:
                    userGames.Clear();
                    ListChanged(GameListType.USER_LIST);
                    return Reply(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_CLEAR_LGL:
                    localGames.Clear();
                    ListChanged(GameListType.LOCAL_LIST);
                    return Reply(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_ADD_DETECTED_GAME:
                    return Reply(AddDetectedGame(Text(data)));
                case RzGSPacketCmdID.GS_LOAD_LGL:
                    var loaded = Load<List<GameSignature>>(Environment.ExpandEnvironmentVariables(Text(data)));
                    if (loaded == null)
                        return Reply(GameScannerErrorCode.GS_LOCAL_LIST_NOT_FOUND);
                    localGames = loaded;
                    ListChanged(GameListType.LOCAL_LIST);
                    return Ok(localGames);
                case RzGSPacketCmdID.GS_SAVE_LGL:
                    Save(Environment.ExpandEnvironmentVariables(Text(data)), localGames);
                    return Reply(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_MERGE_UGL:
                    return Reply(Merge(data, userGames, g => userGames.Any(u => u.EntryGUID == g.EntryGUID), GameListType.USER_LIST));
                case RzGSPacketCmdID.GS_MERGE_GSL:
                    return Reply(Merge(data, settings, s => settings.Any(u => u.INFO_EntryGUID == s.INFO_EntryGUID), GameListType.SETTINGS_LIST));

                case RzGSPacketCmdID.GS_GETGAMESIGNATURE:
                    GameSignature found = Find(Read<GameInfo>(data));
                    return found == null ? Reply(GameScannerErrorCode.GS_GAME_NOT_FOUND) : Ok(found);
                case RzGSPacketCmdID.GS_GET_GETGAMEEXTINFO:
                    GameSignature extended = Find(Read<GameInfo>(data));
                    if (extended == null)
                        return Reply(GameScannerErrorCode.GS_GAME_NOT_FOUND);
                    return Ok(new GameExtendedInfo { _DisplayName = extended.DisplayName, _EntryGUID = extended.EntryGUID, _GameID = extended.GameID });
                case RzGSPacketCmdID.GS_UTIL_GETOVERLAYSUPPORTOPTION:
                    GameSignature overlay = Find(Read<GameInfo>(data));
                    return State(overlay, () => overlay.OverlayDefault == GameSignature.OverlayDefaultSetting.TRUE);
                case RzGSPacketCmdID.GS_GET_INTERACT_TIME:
                    GameSignature interacted = Find(Read<GameInfo>(data));
                    return interacted == null ? Reply(GameScannerErrorCode.GS_GAME_NOT_FOUND) : Ok(interacted.LastInteractTime);
                case RzGSPacketCmdID.GS_SET_INTERACT_TIME:
                case RzGSPacketCmdID.GS_SET_LASTPLAYEDGAME:
                    var played = Read<GameLastPlayedInfo>(data);
                    GameSignature playedGame = Find(played.GameInfo);
                    if (playedGame == null)
                        return Reply(GameScannerErrorCode.GS_GAME_NOT_FOUND);
                    if (cmdID == RzGSPacketCmdID.GS_SET_INTERACT_TIME)
                    {
                        playedGame.LastInteractTime = played.LastPlayedDateTime;
                        ListChanged(userGames.Contains(playedGame) ? GameListType.USER_LIST : GameListType.LOCAL_LIST);
                        return Reply(GameScannerErrorCode.GS_SUCCESS);
                    }
                    lastPlayed = new GameLastPlayedInfo { GameInfo = InfoOf(playedGame), LastPlayedDateTime = played.LastPlayedDateTime };
                    Save(ListPath(GameListType.HISTORY_LIST), lastPlayed);
                    return Reply(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_GET_LASTPLAYEDGAME:
                    return Ok(lastPlayed);

                case RzGSPacketCmdID.GS_GET_ALIAS:
                case RzGSPacketCmdID.GS_GET_FAVORITE_STATE:
                case RzGSPacketCmdID.GS_GET_HIDDEN_STATE:
                case RzGSPacketCmdID.GS_GET_HWBOOST_STATE:
                case RzGSPacketCmdID.GS_GET_OVERLAY_STATE:
                case RzGSPacketCmdID.GS_GET_USERTOTALPLAYEDTIME:
                case RzGSPacketCmdID.GS_GET_USERLASTINTERACT_TIME:
                case RzGSPacketCmdID.GS_GET_USERLAUNCHPARAMETERS:
                case RzGSPacketCmdID.GS_GET_WORKINGDIRECTORY:
                case RzGSPacketCmdID.GS_SETTINGS_GETGAMESETTINGS:
                    return GetSetting(cmdID, Find(Read<GameInfo>(data)));
                case RzGSPacketCmdID.GS_SET_ALIAS:
                case RzGSPacketCmdID.GS_SET_FAVORITE_STATE:
                case RzGSPacketCmdID.GS_SET_HIDDEN_STATE:
                case RzGSPacketCmdID.GS_SET_HWBOOST_STATE:
                case RzGSPacketCmdID.GS_SET_OVERLAY_STATE:
                case RzGSPacketCmdID.GS_SET_USERTOTALPLAYEDTIME:
                case RzGSPacketCmdID.GS_SET_USERLASTINTERACT_TIME:
                case RzGSPacketCmdID.GS_SET_USERLAUNCHPARAMETERS:
                case RzGSPacketCmdID.GS_SET_WORKINGDIRECTORY:
                case RzGSPacketCmdID.GS_UPDATE_GAMEPARAMETERS:
                    return Reply(SetSetting(cmdID, Read<GameSettings>(data)));
                case RzGSPacketCmdID.GS_SETTINGS_REMOVEGAMESETTINGS:
                    GameSignature forgotten = Find(Read<GameInfo>(data));
                    if (forgotten == null || settings.RemoveAll(s => s.INFO_EntryGUID == forgotten.EntryGUID) == 0)
                        return Reply(GameScannerErrorCode.GS_GAME_NOT_FOUND);
                    Save(ListPath(GameListType.SETTINGS_LIST), settings);
                    return Reply(GameScannerErrorCode.GS_SUCCESS);
                case RzGSPacketCmdID.GS_SETTINGS_CLEARGAMESETTINGS:
                    settings.Clear();
                    Save(ListPath(GameListType.SETTINGS_LIST), settings);
                    return Reply(GameScannerErrorCode.GS_SUCCESS);

                case RzGSPacketCmdID.GS_GET_XML_FILENAME:
                case RzGSPacketCmdID.GS_UTIL_GETXMLFILENAME:
                    string listPath = ListPath((GameListType)BitConverter.ToInt32(data, 0));
                    return Ok(BitConverter.ToInt32(data, 4) != 0 ? listPath : Path.GetFileName(listPath));
                case RzGSPacketCmdID.GS_UTIL_GETXMLFOLDER:
                    return Ok(Path.GetDirectoryName(ListPath((GameListType)BitConverter.ToInt32(data, 0))));
                case RzGSPacketCmdID.GS_UTIL_GETEXPANDEDPATH:
                    return Ok(Environment.ExpandEnvironmentVariables(Text(data)));
                case RzGSPacketCmdID.GS_UTIL_GETVERSION:
                    return Ok(typeof(GameSignature).Assembly.GetName().Version.ToString());
                case RzGSPacketCmdID.GS_UTIL_GETSERVICEVERSION:
                    return Ok(typeof(GameScannerService).Assembly.GetName().Version.ToString());
                default:
                    return Reply(GameScannerErrorCode.GS_UNKNOWN);
            }
        }

        #region games
        /// <summary>A game of the user or local list, by EntryGUID, else GameID, else launch path.</summary>
        private GameSignature Find(GameInfo info)
        {
            if (info == null)
                return null;
            IEnumerable<GameSignature> all = userGames.Concat(localGames);
            if (info.INFO_EntryGUID != Guid.Empty)
                return all.FirstOrDefault(g => g.EntryGUID == info.INFO_EntryGUID);
            if (!string.IsNullOrEmpty(info.INFO_GameID))
                return all.FirstOrDefault(g => g.GameID == info.INFO_GameID);
            if (!string.IsNullOrEmpty(info.INFO_LaunchExe))
                return all.FirstOrDefault(g => string.Equals(g.LaunchExe, info.INFO_LaunchExe, StringComparison.OrdinalIgnoreCase));
            return null;
        }

        private static GameInfo InfoOf(GameSignature game)
        {
            return new GameInfo { INFO_DisplayName = game.DisplayName, INFO_EntryGUID = game.EntryGUID, INFO_GameID = game.GameID, INFO_LaunchExe = game.LaunchExe };
        }

        /// <summary>Saves the list and tells the clients.</summary>
        private void ListChanged(GameListType type)
        {
            List<GameSignature> list = type == GameListType.USER_LIST ? userGames : localGames;
            Save(ListPath(type), list);
            Push(type == GameListType.USER_LIST ? RzGSPacketCmdID.GS_UGL_XML_UPDATED_EVENT : RzGSPacketCmdID.GS_LGL_UPDATED_EVENT, list);
        }

        private GameScannerErrorCode AddUserGame(GameSignature game)
        {
            if (game == null || (string.IsNullOrEmpty(game.LaunchExe) && string.IsNullOrEmpty(game.LaunchUrl)))
                return GameScannerErrorCode.GS_BAD_INFO;
            if (userGames.Any(g => (game.EntryGUID != Guid.Empty && g.EntryGUID == game.EntryGUID)
                || (!string.IsNullOrEmpty(game.LaunchExe) && string.Equals(g.LaunchExe, game.LaunchExe, StringComparison.OrdinalIgnoreCase))))
                return GameScannerErrorCode.GS_USER_LIST_ITEM_FOUND;
            if (game.EntryGUID == Guid.Empty)
                game.EntryGUID = Guid.NewGuid();
            if (game.DetectingMethod == GameSignature.DetectMethod.NONE)
                game.DetectingMethod = GameSignature.DetectMethod.MANUAL;
            if (string.IsNullOrEmpty(game.DisplayName))
                game.DisplayName = Path.GetFileNameWithoutExtension(game.LaunchExe ?? game.LaunchUrl);
            userGames.Add(game);
            ListChanged(GameListType.USER_LIST);
            return GameScannerErrorCode.GS_SUCCESS;
        }

        private GameScannerErrorCode AddDetectedGame(string exePath)
        {
            if (!File.Exists(exePath))
                return GameScannerErrorCode.GS_BAD_INFO;
            if (localGames.Any(g => string.Equals(g.LaunchExe, exePath, StringComparison.OrdinalIgnoreCase)))
                return GameScannerErrorCode.GS_LOCAL_LIST_ITEM_FOUND;
            var game = new GameSignature
            {
                DisplayName = Path.GetFileNameWithoutExtension(exePath),
                GameID = Path.GetFileName(exePath),
                EntryGUID = DesktopEntries.StableGuid(exePath),
                PlatForm = GameSignature.GamePlatform.LINUX,
                DetectingMethod = GameSignature.DetectMethod.EXE_PATH_AUTODETECT,
                LaunchExe = exePath,
                DefaultFolder = Path.GetDirectoryName(exePath)
            };
            localGames.Add(game);
            Push(RzGSPacketCmdID.GS_GAME_FOUND_EVENT, game);
            ListChanged(GameListType.LOCAL_LIST);
            return GameScannerErrorCode.GS_LOCAL_LIST_ITEM_ADDED;
        }

        /// <summary>Adds the entries of the list file named in data (flag Int32, then the path) that are missing.</summary>
        private GameScannerErrorCode Merge<T>(byte[] data, List<T> into, Func<T, bool> present, GameListType type)
        {
            string path = Environment.ExpandEnvironmentVariables(Text(data, 4));
            var old = Load<List<T>>(path);
            if (old == null)
                return type == GameListType.USER_LIST ? GameScannerErrorCode.GS_USER_LIST_NOT_FOUND : GameScannerErrorCode.GS_LOCAL_LIST_NOT_FOUND;
            into.AddRange(old.Where(item => !present(item)).ToList());
            if (type == GameListType.USER_LIST)
                ListChanged(type);
            else
                Save(ListPath(type), into);
            if (BitConverter.ToInt32(data, 0) != 0)
                File.Delete(path);
            return GameScannerErrorCode.GS_SUCCESS;
        }
        #endregion

        #region settings
        /// <summary>The stored settings of game, or new ones starting from the game's own values.</summary>
        private GameSettings SettingsOf(GameSignature game, bool store)
        {
            GameSettings found = settings.FirstOrDefault(s => s.INFO_EntryGUID == game.EntryGUID);
            if (found != null)
                return found;
            found = new GameSettings
            {
                INFO_DisplayName = game.DisplayName, INFO_EntryGUID = game.EntryGUID, INFO_GameID = game.GameID, INFO_LaunchExe = game.LaunchExe,
                ATT_IsOverlayON = game.OverlayEnabled, ATT_IsHWBoostON = game.HWBoostEnabled,
                ATT_WorkingDirectory = game.DefaultFolder, ATT_UserLastInteractTime = game.LastInteractTime
            };
            if (store)
                settings.Add(found);
            return found;
        }

        private byte[] GetSetting(RzGSPacketCmdID cmdID, GameSignature game)
        {
            GameSettings s = game == null ? null : SettingsOf(game, false);
            switch (cmdID)
            {
                case RzGSPacketCmdID.GS_GET_FAVORITE_STATE: return State(game, () => s.ATT_IsFavorite);
                case RzGSPacketCmdID.GS_GET_HIDDEN_STATE: return State(game, () => s.ATT_IsHidden);
                case RzGSPacketCmdID.GS_GET_HWBOOST_STATE: return State(game, () => s.ATT_IsHWBoostON);
                case RzGSPacketCmdID.GS_GET_OVERLAY_STATE: return State(game, () => s.ATT_IsOverlayON);
            }
            if (game == null)
                return Reply(GameScannerErrorCode.GS_GAME_NOT_FOUND);
            switch (cmdID)
            {
                case RzGSPacketCmdID.GS_GET_ALIAS: return Ok(s.ATT_DisplayAlias);
                case RzGSPacketCmdID.GS_GET_USERTOTALPLAYEDTIME: return Ok(s.ATT_UserTotalPlayedTime);
                case RzGSPacketCmdID.GS_GET_USERLASTINTERACT_TIME: return Ok(s.ATT_UserLastInteractTime);
                case RzGSPacketCmdID.GS_GET_USERLAUNCHPARAMETERS: return Ok(s.ATT_UserLaunchParams);
                case RzGSPacketCmdID.GS_GET_WORKINGDIRECTORY: return Ok(s.ATT_WorkingDirectory);
                default: return Ok((object)s);
            }
        }

        /// <summary>Takes the value the command names from the GameSettings sent, stores it and tells the clients.</summary>
        private GameScannerErrorCode SetSetting(RzGSPacketCmdID cmdID, GameSettings sent)
        {
            GameSignature game = Find(new GameInfo { INFO_EntryGUID = sent.INFO_EntryGUID, INFO_GameID = sent.INFO_GameID, INFO_LaunchExe = sent.INFO_LaunchExe });
            if (game == null)
                return GameScannerErrorCode.GS_GAME_NOT_FOUND;
            GameSettings s = SettingsOf(game, true);
            switch (cmdID)
            {
                case RzGSPacketCmdID.GS_SET_ALIAS: s.ATT_DisplayAlias = sent.ATT_DisplayAlias; break;
                case RzGSPacketCmdID.GS_SET_FAVORITE_STATE: s.ATT_IsFavorite = sent.ATT_IsFavorite; break;
                case RzGSPacketCmdID.GS_SET_HIDDEN_STATE: s.ATT_IsHidden = sent.ATT_IsHidden; break;
                case RzGSPacketCmdID.GS_SET_HWBOOST_STATE: s.ATT_IsHWBoostON = sent.ATT_IsHWBoostON; break;
                case RzGSPacketCmdID.GS_SET_OVERLAY_STATE: s.ATT_IsOverlayON = sent.ATT_IsOverlayON; break;
                case RzGSPacketCmdID.GS_SET_USERTOTALPLAYEDTIME: s.ATT_UserTotalPlayedTime = sent.ATT_UserTotalPlayedTime; break;
                case RzGSPacketCmdID.GS_SET_USERLASTINTERACT_TIME: s.ATT_UserLastInteractTime = sent.ATT_UserLastInteractTime; break;
                case RzGSPacketCmdID.GS_SET_USERLAUNCHPARAMETERS: s.ATT_UserLaunchParams = sent.ATT_UserLaunchParams; break;
                case RzGSPacketCmdID.GS_SET_WORKINGDIRECTORY: s.ATT_WorkingDirectory = sent.ATT_WorkingDirectory; break;
                default:
                    s.ATT_DisplayAlias = sent.ATT_DisplayAlias;
                    s.ATT_UserLaunchParams = sent.ATT_UserLaunchParams;
                    s.ATT_IsOverlayON = sent.ATT_IsOverlayON;
                    break;
            }
            Save(ListPath(GameListType.SETTINGS_LIST), settings);
            Push(RzGSPacketCmdID.GS_SETTINGS_LIST_UPDATE_EVENT, s);
            return GameScannerErrorCode.GS_SUCCESS;
        }
        #endregion

        #region scan
        private GameScannerErrorCode StartScan()
        {
            if (scanThread != null)
                return GameScannerErrorCode.GS_SCAN_IN_PROGRESS;
            stopScan = false;
            scanThread = new Thread(Scan) { IsBackground = true, Name = "GameScannerService scan" };
            scanThread.Start();
            return GameScannerErrorCode.GS_SUCCESS;
        }

        /// <summary>
        /// Rebuilds the desktop-entry part of the local list, pushing each game that was not listed before, then
        /// the whole list. Games added by path stay. A stopped scan keeps the old list.
        /// </summary>
        private void Scan()
        {
            var found = new List<GameSignature>();
            try
            {
                foreach (GameSignature game in DesktopEntries.Scan(applicationDirectories, () => stopScan))
                {
                    found.Add(game);
                    bool known;
                    lock (gate)
                        known = localGames.Any(g => g.EntryGUID == game.EntryGUID);
                    if (!known)
                        Push(RzGSPacketCmdID.GS_GAME_FOUND_EVENT, game);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GameScannerService: scan failed: " + ex.Message);
            }
            lock (gate)
            {
                if (!stopScan)
                {
                    foreach (GameSignature game in found)
                    {
                        GameSignature old = localGames.FirstOrDefault(g => g.EntryGUID == game.EntryGUID);
                        if (old != null)
                            game.LastInteractTime = old.LastInteractTime;
                    }
                    localGames = localGames.Where(g => g.DetectingMethod != GameSignature.DetectMethod.DEEP_SEARCH).Concat(found).ToList();
                    Save(ListPath(GameListType.LOCAL_LIST), localGames);
                }
                Push(RzGSPacketCmdID.GS_SCAN_FINISH_EVENT, localGames);
                scanThread = null;
            }
        }
        #endregion
    }
}
