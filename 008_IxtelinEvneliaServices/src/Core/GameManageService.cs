/*
 * Turns a native game-management controller into async methods that return the app's game models.
 * Each async method runs its blocking controller call on a task-pool thread and converts the
 * native result code with GetOperateState. GenerateGameFromScanGame maps scanned records to Game
 * objects, and the icon helpers find or build a bitmap for each game. Icons are first looked up as
 * a PNG named after the game GUID, and a built icon is saved as one. Extended per-game data is
 * written to and read from a separate config file through ConfigService.
 */
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using ConstantResource = Ixtelin.Evnelia.Services.System.ConstantResource;

namespace Ixtelin.Evnelia.Services.Core
{
    public sealed class GameManageService : NativeSDKService, IGameManageService
    {
        /// <summary>
        /// Created in the constructor, so every native call on this instance goes through one
        /// controller.
        /// </summary>
        private GameManageController _gameManageController;
        /// <summary>
        /// Guards only GetLocalGamesList, so listing local games can run while a scan or an add is
        /// in progress.
        /// </summary>
        private readonly object ScanLocalGameLock = new object();
        /// <summary>
        /// Serializes GetGames and AddGame, so a scan and an add never reach the controller at the
        /// same time.
        /// </summary>
        private readonly object HandleGameLock = new object();
        public GameManageService()
        {
            _gameManageController = new GameManageController();
        }

        public void InitModule(string userConfigDir)
        {
            // Passes the app config directory, the caller's user config directory and the crash
            // callback inherited from NativeSDKService.
            var result = _gameManageController.InitModule(Ixtelin.Evnelia.Services.System.ConstantResource.ConfigDirectory, userConfigDir, _nativeDllCrashedCallback);
            if (result != NativeOperateResult.Success)
            {
                // Any non-success code becomes a plain Exception whose message carries the method
                // name "InitModule" and the enum name of the code.
                throw new Exception(string.Format("Exception from: {0}, code: {1}", global::System.Reflection.MethodBase.GetCurrentMethod().Name, result.ToString()));
            }
        }

        public async Task<IList<Game>> ScanGamesAsync(bool useCache)
        {
            // The controller call blocks, so it runs on a task-pool thread and the caller awaits
            // the finished list.
            var result = await Task.Factory.StartNew(() =>
            {
                lock (this.HandleGameLock)
                {
                    var games = this._gameManageController.GetGames(useCache);
                    var list = new List<Game>();
                    // A failure code, a null list or an empty list all yield an empty list rather
                    // than null, so callers see no games in each case.
                    if (games.Item1 == NativeOperateResult.Success && games.Item2 != null && games.Item2.Count != 0)
                    {
                        foreach (var item in games.Item2)
                        {
                            var game = GenerateGameFromScanGame(item);
                            // Scanned games try the large cover PNG first and fall back to the
                            // small icon, keyed by the GUID string.
                            game.IconSource = GenerateGameIcon(game.GUID.ToString(), item.Icon);
                            list.Add(game);
                        }
                    }
                    return (IList<Game>)list;
                }
            });
            return result;
        }

        public async Task<Tuple<OperateResult, Game>> AddGameAsync(string gamePath)
        {
            var results = await Task.Factory.StartNew(() =>
            {
                Tuple<NativeOperateResult, ScanGames> addGameResult = null;
                lock (this.HandleGameLock)
                {
                    // Only the controller call is locked; mapping and icon loading happen after
                    // the lock is released.
                    addGameResult = this._gameManageController.AddGame(gamePath);
                }

                Game result = null;
                // GameAlreadyAdded is handled like Success, so adding a game that is already present still
                // returns it as a Game while the caller can still see the GameAlreadyAdded state.
                if (addGameResult.Item1 == NativeOperateResult.Success || addGameResult.Item1 == NativeOperateResult.GameAlreadyAdded)
                {
                    result = GenerateGameFromScanGame(addGameResult.Item2);
                    // Added games go straight to the small icon and skip the cover lookup that
                    // scans perform.
                    result.IconSource = GenerateGameSmallIcon(result.GUID.ToString(), addGameResult.Item2.Icon);
                }

                // For any code other than Success or GameAlreadyAdded the Game is null and only
                // the converted state tells the caller why.
                return new Tuple<OperateResult, Game>(GetOperateState(addGameResult.Item1), result);
            });

            return results;
        }

        public async Task<OperateResult> DownloadGameDBAsync()
        {
            var result = await Task.Factory.StartNew(() =>
            {
            // Runs on a task-pool thread without taking either lock.
            return this._gameManageController.DownloadGameDB();
            });

            var state = GetOperateState(result);
            return state;
        }

        public async Task<OperateResult> UploadeGameDBAsync()
        {
            var result = await Task.Factory.StartNew(() =>
            {
            return this._gameManageController.UploadeGameDB();
            });

            var state = GetOperateState(result);
            return state;
        }

        /// <summary>
        /// Runs synchronously, and because gameID is passed by ref, any value the controller writes
        /// to it is visible to the caller.
        /// </summary>
        public OperateResult UpdateGameInfo(ref string gameID, string field, string value)
        {
            var results = this._gameManageController.UpdateGameInfo(ref gameID, field, value);
            return GetOperateState(results);
        }

        public async Task<IList<InstalledGame>> GetLocalGamesAsync(IEnumerable<Game> filterGames)
        {
            // The filter reaches the controller as XML listing each game's launch executable,
            // serialized before the background task starts.
            ValuesCollection valueCollection = new ValuesCollection();
            foreach (Game game in filterGames)
            {
                valueCollection.Values.Add(game.LaunchExe);
            }
            var xml = await XmlHelper.SerializeAsync(valueCollection);

            var localGames = new List<InstalledGame>();
            // The list is filled inside the task and returned only after it completes, so callers
            // get the full list, or an empty one on a failure code.
            await Task.Factory.StartNew(() =>
            {
                Tuple<NativeOperateResult, InstalledGamesCollection> result = null;
                lock (this.ScanLocalGameLock)
                {
                    result = this._gameManageController.GetLocalGamesList(xml);
                }
                if (result.Item1 == NativeOperateResult.Success)
                {
                    foreach (var game in result.Item2)
                    {
                        var localGame = new InstalledGame
                        {
                            Name = game.Name,
                            FullPath = game.FilePath,
                            Param = game.Param,
                            OriginalPath = game.Original,
                            Icon = game.Icon,
                        };
                        // Work path falls back to the file's directory, e.g. FilePath
                        // "C:\Games\X\x.exe" with no WorkPath gives "C:\Games\X"; if both are
                        // empty WorkPath stays unset.
                        if (string.IsNullOrEmpty(game.WorkPath))
                        {
                            if (!string.IsNullOrEmpty(game.FilePath))
                            {
                                localGame.WorkPath = Path.GetDirectoryName(game.FilePath);
                            }
                        }
                        else
                        {
                            localGame.WorkPath = game.WorkPath;
                        }

                        localGames.Add(localGame);
                    }
                }
            });
            return localGames;
        }

        public async Task<Tuple<OperateResult, InstalledGame>> GetFileBasicInfoAsync(string filePath)
        {
            // Not under either lock, so it can run alongside scans and local listings.
            var result = await Task.Factory.StartNew(() =>
            {
                return this._gameManageController.GetFileBasicInfo(filePath);
            });
            // Only the first returned entry is used; any further entries are ignored.
            if (result.Item1 == NativeOperateResult.Success && result.Item2 != null && result.Item2.Count > 0)
            {
                // Unlike scanned games, this icon comes straight from the file's system icon and
                // is not cached as a PNG.
                var game = new InstalledGame
                {
                    Name = result.Item2[0].Name,
                    WorkPath = result.Item2[0].WorkPath,
                    FullPath = result.Item2[0].FilePath,
                    Param = result.Item2[0].Param,
                    OriginalPath = result.Item2[0].Original,
                    IconSource = SystemFileHelper.GetFileIcon(result.Item2[0].Icon),
                };
                return new Tuple<OperateResult, InstalledGame>(GetOperateState(result.Item1), game);
            }
            else
            {
                // A Success code with a null or empty list still reports Success, but with a null
                // game.
                return new Tuple<OperateResult, InstalledGame>(GetOperateState(result.Item1), null);
            }
        }

        public async Task GenerateGameExtendInfoFileAsync(IEnumerable<Game> games)
        {
            // Collects the group, device support, playtime and last-played time of every passed
            // game, keyed by GUID string.
            GameExtInfos gameExtInfos = new GameExtInfos();
            foreach (var game in games)
            {
                var gameExtInfo = new GameExtInfo
                {
                    GUID = game.GUID.ToString(),
                    Group = game.Group,
                    ExternalDevice = game.SupportExternalDevice,
                    Playtime = (long)game.Playtime,
                    RecentlyPlayedTime = game.RecentlyPlayedTime
                };
                gameExtInfos.Add(gameExtInfo);
            }
            // The whole collection is handed to ConfigService in one call for the extended-info
            // file path.
            await ConfigService.GenerateConfigFileAsync(ConstantResource.GameExtendInfoFilePath, gameExtInfos);
        }

        public async Task<GameExtInfos> ReadGameExtendInfoAsync()
        {
            // A missing file gives an empty collection instead of an error, as does a null result
            // from reading.
            if (!File.Exists(ConstantResource.GameExtendInfoFilePath))
            {
                return new GameExtInfos();
            }
            return await ConfigService.ReadConfigAsync<GameExtInfos>(ConstantResource.GameExtendInfoFilePath) ?? new GameExtInfos();
        }

        public override void FreeModule()
        {
            throw new NotImplementedException("This method can not work.");
        }

        private Game GenerateGameFromScanGame(ScanGames scanGame)
        {
            Guid guid;
            var game = new Game
            {
                GUID = Guid.TryParse(scanGame.GUID, out guid) ? guid : Guid.Empty,
                ID = scanGame.ID,
                Name = scanGame.Name,
                OriginName = scanGame.Name,
                LaunchExe = scanGame.LaunchFile,
                LaunchParams = scanGame.Param,
                Category = GetGameCategory(scanGame.Category),
                DisplayIconPath = scanGame.Icon,
            };

            // A scanned WorkPath wins; otherwise an .exe launch file gives its directory, e.g.
            // "D:\G\run.exe" gives "D:\G", otherwise the first non-empty monitor file's directory,
            // otherwise WorkPath stays unset.
            if (string.IsNullOrEmpty(scanGame.WorkPath))
            {
                // ToLower makes the extension check case-insensitive, so ".EXE" also counts.
                if (Path.GetExtension(scanGame.LaunchFile).ToLower() == ".exe")
                {
                    game.WorkPath = Path.GetDirectoryName(scanGame.LaunchFile);
                }
                else if (scanGame.MonitorFiles.Count > 0)
                {
                    foreach (var monitorFile in scanGame.MonitorFiles)
                    {
                        if (!string.IsNullOrEmpty(monitorFile))
                        {
                            game.WorkPath = Path.GetDirectoryName(monitorFile);
                            break;
                        }
                    }
                }
            }
            else
            {
                game.WorkPath = scanGame.WorkPath;
            }

            return game;
        }

        /// <summary>
        /// Steam, Origin and Url map to their model values; every other native category, including
        /// any added later, becomes Direct.
        /// </summary>
        private Model.Core.GameCategory GetGameCategory(ImportLibrary.GameCategory category)
        {
            // The two enums list their members in another order, so they are mapped by name.
            switch (category)
            {
                case ImportLibrary.GameCategory.Steam:
                    return Model.Core.GameCategory.Steam;
                case ImportLibrary.GameCategory.Origin:
                    return Model.Core.GameCategory.Origin;
                case ImportLibrary.GameCategory.Url:
                    return Model.Core.GameCategory.URL;
                default:
                    return Model.Core.GameCategory.Direct;
            }
        }

        private BitmapSource GenerateGameIcon(string imageName, string path)
        {
            // Cover file path is "<cover directory>\<imageName>.png"; covers are only read here,
            // never written.
            var localPath = string.Format("{0}\\{1}.png", Ixtelin.Evnelia.Services.System.ConstantResource.DefaultGameCoverDirectory, imageName);
            if (File.Exists(localPath))
            {
                return ImageHelper.CreateBitmapSource(localPath, BitmapCacheOption.OnLoad, BitmapCreateOptions.DelayCreation);
            }

            // Without a cover file the small icon is used, which may create and cache one.
            return GenerateGameSmallIcon(imageName, path);
        }

        private BitmapSource GenerateGameSmallIcon(string imageName, string path)
        {
            // Cached icon path is "<icon directory>\<imageName>.png"; once it exists, later calls
            // load it instead of rebuilding.
            var localPath = string.Format("{0}\\{1}.png", Ixtelin.Evnelia.Services.System.ConstantResource.GameIconDirectory, imageName);
            if (File.Exists(localPath))
            {
                return ImageHelper.CreateBitmapSource(localPath, BitmapCacheOption.OnLoad, BitmapCreateOptions.DelayCreation);
            }

            BitmapSource icon = null;
            // An image file is loaded as the icon itself; any other file, such as an executable,
            // gives its system file icon.
            if (SystemFileHelper.CheckFileIsImage(path))
            {
                icon = ImageHelper.CreateBitmapSource(path, BitmapCacheOption.OnLoad, BitmapCreateOptions.DelayCreation);
            }
            else
            {
                icon = SystemFileHelper.GetFileIcon(path);
            }
            // Saves the built icon as the cached PNG so the next lookup for this name takes the
            // File.Exists branch above.
            SystemFileHelper.SavePngImage(localPath, icon);
            return icon;
        }
    }
}
