/*
 * Scans, lists, adds, removes and launches games through one shared object. The scanner client and
 * the game management service are each created lazily under one lock and then reused. Scanning
 * waits for the client's finish notification before merging the local and user lists. Games added
 * by hand become user-list signatures with fresh GUIDs and are turned into Game objects whose
 * cover is chosen from a custom cover file, a default cover file or the icon, in that order;
 * SetGameCover writes or deletes that custom file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services.Games;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.GameScannerCommon;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.Helper;
using static Ixtelin.GameScannerCommon.Common;
using ScannerClient = Ixtelin.GameScannerClient.GameScannerClient;

namespace Ixtelin.Evnelia.Services.Core
{
    /// <summary>
    /// 游戏扫描门面：游戏列表、别名、启动参数、工作目录和启动经由游戏扫描服务（GameScannerClient），
    /// 文件信息和本地游戏查找经由 IGameManageService。Instance 与 Singleton&lt;IxtelinGameScanner&gt;.Instance 为同一对象。
    /// </summary>
    public class IxtelinGameScanner
    {
        /// <summary>
        /// One lock guards the lazy creation of both _client and _gameManageService, so each is
        /// created at most once even when first used from several threads.
        /// </summary>
        private readonly object _clientLock = new object();
        private ScannerClient _client;
        private IGameManageService _gameManageService;

        public static IxtelinGameScanner Instance
        {
            get { return Singleton<IxtelinGameScanner>.Instance; }
        }

        private IxtelinGameScanner()
        {
        }

        /// <summary>
        /// 游戏扫描服务的客户端，首次使用时连接
        /// </summary>
        private ScannerClient Client
        {
            get
            {
                lock (_clientLock)
                {
                    return _client ?? (_client = new ScannerClient(AppName.Kel));
                }
            }
        }

        private IGameManageService GameManageService
        {
            get
            {
                lock (_clientLock)
                {
                    if (_gameManageService == null)
                    {
                        var service = new GameManageService();
                        // The field is assigned only after InitModule returns, so if
                        // initialization throws the field stays null and the next access tries
                        // again.
                        service.InitModule(ConstantResource.CurrentUserConfigDirectory);
                        _gameManageService = service;
                    }
                    return _gameManageService;
                }
            }
        }

        /// <summary>
        /// 扫描本机游戏，扫描结束后返回全部游戏
        /// </summary>
        public async Task<List<GameSignature>> ScanGamesAsync()
        {
            // The finish event comes on the client's receive thread, which must be free to read the list replies.
            var finished = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler onFinished = (s, e) => finished.TrySetResult(true);
            // Subscribing before StartScan means a finish notification that arrives right after
            // the scan starts is not missed; TrySetResult tolerates repeated notifications.
            Client.RGSSC_ScanFinishNotification += onFinished;
            try
            {
                if (Client.RzGSC_StartScan() != GameScannerErrorCode.GS_SUCCESS)
                {
                    // If the scan cannot start, the current lists are returned without waiting for
                    // a notification.
                    return GetAllGames();
                }
                await finished.Task.ConfigureAwait(false);
            }
            finally
            {
                // Removing the handler in finally stops the client from holding this call's
                // completion source after it returns, whether the call succeeded, failed or threw.
                Client.RGSSC_ScanFinishNotification -= onFinished;
            }
            return GetAllGames();
        }

        /// <summary>
        /// 扫描到的游戏与用户添加的游戏
        /// </summary>
        public List<GameSignature> GetAllGames()
        {
            var games = new List<GameSignature>();
            // Local games come first and user games after, with a null list treated as empty; the
            // first entry per EntryGUID is kept, so local [A, B] and user [B', C], where B' shares
            // B's GUID, give [A, B, C].
            foreach (var game in (Client.RzGSC_GetLocalGameList() ?? new List<GameSignature>())
                .Concat(Client.RzGSC_GetUserGameList() ?? new List<GameSignature>()))
            {
                if (!games.Any(g => g.EntryGUID == game.EntryGUID))
                {
                    games.Add(game);
                }
            }
            return games;
        }

        /// <summary>
        /// 用户为游戏保存的设置（别名、启动参数、工作目录），读取失败返回 null
        /// </summary>
        public GameSettings GetGameSettings(GameSignature signature)
        {
            return Client.RzGSC_SETTINGS_GetGameSettings(ToGameInfo(signature));
        }

        public bool IsGameExist(string name)
        {
            // Fetches both lists on each call and matches DisplayName case-insensitively with
            // invariant culture.
            return GetAllGames().Any(g => string.Equals(g.DisplayName, name, StringComparison.InvariantCultureIgnoreCase));
        }

        public bool LaunchGame(Guid guid)
        {
            return Client.RzGSC_LaunchGame(guid);
        }

        public Task<Tuple<OperateResult, InstalledGame>> GetFileBasicInfoAsync(string filePath)
        {
            return GameManageService.GetFileBasicInfoAsync(filePath);
        }

        public Task<IList<InstalledGame>> GetLocalGamesAsync(IEnumerable<Game> filterGames)
        {
            return GameManageService.GetLocalGamesAsync(filterGames);
        }

        /// <summary>
        /// 手动添加游戏到用户游戏列表。已在 existedGames 中的游戏直接返回，添加失败返回 null
        /// </summary>
        public async Task<Game> AddUserGameAsync(InstalledGame installedGame, IEnumerable<Game> existedGames)
        {
            // A game counts as already present when its LaunchExe equals the chosen file's full
            // path, ignoring case; a null existedGames is treated as empty.
            var existed = (existedGames ?? Enumerable.Empty<Game>()).FirstOrDefault(g =>
                string.Equals(g.LaunchExe, installedGame.FullPath, StringComparison.InvariantCultureIgnoreCase));
            if (existed != null)
            {
                return existed;
            }

            // The client call runs on Task.Run so the awaiting caller is not blocked.
            var signature = await Task.Run(() => AddUserGame(installedGame.Name, installedGame.FullPath, installedGame.Param, installedGame.WorkPath, installedGame.Icon));
            if (signature == null)
            {
                return null;
            }

            // Name and OriginName both start as the scanner's display name, and ToGameInfo later
            // sends OriginName, not Name, to the client. WorkPath comes from the input because the
            // signature stores it as DefaultFolder.
            var game = new Game
            {
                GUID = signature.EntryGUID,
                Name = signature.DisplayName,
                OriginName = signature.DisplayName,
                LaunchExe = signature.LaunchExe,
                LaunchParams = signature.LaunchParams ?? string.Empty,
                WorkPath = installedGame.WorkPath,
                DisplayIconPath = signature.DisplayIconPath,
                CoverName = GenerateGameCoverName(signature.DisplayName)
            };
            // CoverName must be set before GenerateGameIcon, which builds cover paths from it and
            // also sets CoverType; when the input already has an IconSource, CoverType stays as
            // constructed.
            game.IconSource = installedGame.IconSource ?? GenerateGameIcon(game);
            return game;
        }

        /// <summary>
        /// 将游戏加入用户游戏列表，返回加入的游戏签名，失败返回 null
        /// </summary>
        public GameSignature AddUserGame(string name, string launchExe, string launchParams, string workPath, string iconPath)
        {
            // Both GUIDs are new on every call and this method does no duplicate check, so adding
            // the same executable twice creates two separate user entries.
            var signature = new GameSignature
            {
                DisplayName = name,
                LaunchExe = launchExe,
                LaunchParams = launchParams ?? string.Empty,
                DefaultFolder = workPath,
                DisplayIconPath = iconPath,
                EntryGUID = Guid.NewGuid(),
                GameGUID = Guid.NewGuid(),
                DetectingMethod = GameSignature.DetectMethod.MANUAL
            };
            if (Client.RzGSC_AddGame2UserGameList(signature) != GameScannerErrorCode.GS_SUCCESS)
            {
                return null;
            }
            // The working directory is set only after the entry exists, and its result is not
            // checked, so the signature is returned even if that call fails.
            if (!string.IsNullOrEmpty(workPath))
            {
                Client.RzGSC_SET_WorkingDirectory(ToGameInfo(signature), workPath);
            }
            return signature;
        }

        /// <summary>
        /// 从用户游戏列表中移除游戏
        /// </summary>
        public bool RemoveUserGame(Guid entryGuid)
        {
            var signature = Client.RzGSC_GetGameSignature(entryGuid);
            return signature != null && Client.RzGSC_RemoveGameInUserGameList(signature) == GameScannerErrorCode.GS_SUCCESS;
        }

        /// <summary>
        /// 保存添加游戏时选定的封面：上传的封面保存为自定义封面，选取的背景色保存到封面背景配置
        /// </summary>
        public async Task SetGameCover(Guid gameGuid, GameCoverType coverType, BitmapSource coverSource, Brush coverBackground)
        {
            // The signature is fetched off the caller's thread; if no entry has this GUID, no
            // files or config are touched.
            var signature = await Task.Run(() => Client.RzGSC_GetGameSignature(gameGuid));
            if (signature == null)
            {
                return;
            }
            // Matches the first path GenerateGameIcon checks when the game's CoverName was built
            // from this display name, as AddUserGameAsync does.
            var customCoverPath = string.Format(@"{0}\{1}.png", ConstantResource.CustomGameCoverDirectory, GenerateGameCoverName(signature.DisplayName));
            await Task.Run(() =>
            {
                // Any choice other than a supplied custom cover deletes an existing custom file,
                // so GenerateGameIcon falls back to the default cover or the icon.
                if (coverType == GameCoverType.CustomCover && coverSource != null)
                {
                    SystemFileHelper.SavePngImage(customCoverPath, coverSource);
                }
                else if (File.Exists(customCoverPath))
                {
                    File.Delete(customCoverPath);
                }
            });

            var config = await GameCoverBackgroundConfig.GetConfigAsync();
            var brush = coverBackground as SolidColorBrush;
            // Only an Icon cover with a solid colour keeps a background; any other brush type or
            // cover type clears the entry for this display name.
            if (coverType == GameCoverType.Icon && brush != null)
            {
                config.SetGameBackground(signature.DisplayName, brush.Color);
            }
            else
            {
                config.ClearGameBackground(signature.DisplayName);
            }
            await GameCoverBackgroundConfig.UpdateConfigAsync(config);
        }

        /// <summary>
        /// 游戏的自定义封面，没有时取默认封面，再没有时取游戏图标，并设置游戏的封面类型
        /// </summary>
        public BitmapSource GenerateGameIcon(Game game)
        {
            var customCoverPath = string.Format(@"{0}\{1}.png", ConstantResource.CustomGameCoverDirectory, game.CoverName);
            // Sets CoverType as a side effect to match the source chosen; with OnLoad the image is
            // read fully into memory at load time.
            if (File.Exists(customCoverPath))
            {
                game.CoverType = GameCoverType.CustomCover;
                return ImageHelper.CreateBitmapSource(customCoverPath, BitmapCacheOption.OnLoad, BitmapCreateOptions.DelayCreation);
            }
            var defaultCoverPath = string.Format(@"{0}\{1}.png", ConstantResource.DefaultGameCoverDirectory, game.CoverName);
            if (File.Exists(defaultCoverPath))
            {
                game.CoverType = GameCoverType.DefaultCover;
                return ImageHelper.CreateBitmapSource(defaultCoverPath, BitmapCacheOption.OnLoad, BitmapCreateOptions.DelayCreation);
            }
            game.CoverType = GameCoverType.Icon;
            // The icon comes from DisplayIconPath when set, otherwise from the executable.
            return SystemFileHelper.GetGameIcon(string.IsNullOrEmpty(game.DisplayIconPath) ? game.LaunchExe : game.DisplayIconPath);
        }

        /// <summary>
        /// 由游戏名生成封面文件名（去掉文件名中不允许的字符）
        /// </summary>
        public static string GenerateGameCoverName(string gameName)
        {
            // Only characters valid in file names remain, and null gives an empty name; for
            // example "Foo: Bar?" becomes "Foo Bar".
            return string.Concat((gameName ?? string.Empty).Where(c => !Path.GetInvalidFileNameChars().Contains(c)));
        }

        public GameScannerErrorCode SetAliasName(Game game, string alias)
        {
            return SetAliasName(ToGameInfo(game), alias);
        }

        public GameScannerErrorCode SetAliasName(GameInfo gameInfo, string alias)
        {
            return Client.RzGSC_SET_Alias(gameInfo, alias);
        }

        public GameScannerErrorCode SetLaunchParams(Game game, string launchParams)
        {
            return SetLaunchParams(ToGameInfo(game), launchParams);
        }

        public GameScannerErrorCode SetLaunchParams(GameInfo gameInfo, string launchParams)
        {
            return Client.RzGSC_SET_UserLaunchParameters(gameInfo, launchParams);
        }

        public GameScannerErrorCode SetWorkPath(Game game, string workPath)
        {
            return SetWorkPath(ToGameInfo(game), workPath);
        }

        public GameScannerErrorCode SetWorkPath(GameInfo gameInfo, string workPath)
        {
            return Client.RzGSC_SET_WorkingDirectory(gameInfo, workPath);
        }

        /// <summary>
        /// The client is sent OriginName rather than Name, along with the entry GUID, game ID and
        /// executable.
        /// </summary>
        private static GameInfo ToGameInfo(Game game)
        {
            return new GameInfo
            {
                INFO_DisplayName = game.OriginName,
                INFO_EntryGUID = game.GUID,
                INFO_GameID = game.ID,
                INFO_LaunchExe = game.LaunchExe
            };
        }

        private static GameInfo ToGameInfo(GameSignature signature)
        {
            return new GameInfo
            {
                INFO_DisplayName = signature.DisplayName,
                INFO_EntryGUID = signature.EntryGUID,
                INFO_GameID = signature.GameID,
                INFO_LaunchExe = signature.LaunchExe
            };
        }
    }
}
