/*
 * Keeps the game box's list of games and drives launching, boosting and restoring. The constructor
 * wires up the boost service and process monitor events, reads the current boost state from the
 * service and starts a scan. The scan merges scanned games into ShowGameCollection by GUID. Added
 * and removed games arrive as messenger messages, list changes run through DispatcherHelper, and
 * each change raises GamesViewRefreshed. Boost and restore share one state machine in
 * BoostOrRestoreAsync, and OnBoostProgressChanged passes its progress to the shared progress and
 * balloon view models and to the suspension view's BoostStatus. With AutoBoost on, a listed game's
 * process starting or exiting triggers a boost or a restore.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model.Games;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.GameScannerCommon;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.WPF.Library.MVVM.Threading;

namespace Ixtelin.Evnelia.ViewModel.Games
{
    /// <summary>
    /// 游戏盒：扫描到的和用户添加的游戏、启动游戏、加速与还原
    /// </summary>
    public class VMGameBox : BaseViewModel
    {
        private readonly IGameBoostService _gameBoostService;
        private readonly IProcessMonitorService _processMonitorService;
        /// <summary>
        /// _progressVM and _balloonVM are set together at the start of every boost or restore and
        /// never cleared, so they are null only until the first one begins.
        /// </summary>
        private VMBoostAndRestoreProgress _progressVM;
        private VMRestoreProgressBalloonTip _balloonVM;

        public VMGameBox(IGameBoostService gameBoostService, IProcessMonitorService processMonitorService)
        {
            _gameBoostService = gameBoostService;
            _processMonitorService = processMonitorService;
            ShowGameCollection = new ObservableCollection<Game>();

            // A missing UserConfig counts as AutoBoost off. The service gets the config directory
            // and the flag before any boost can start.
            var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            _gameBoostService.ChangeConfigInfo(ConstantResource.CurrentUserConfigDirectory, userConfig != null && userConfig.AutoBoost);
            _gameBoostService.BoostProgressChanged += OnBoostProgressChanged;
            _gameBoostService.NativeDllCrashed += OnNativeDllCrashed;
            _processMonitorService.ProcessStateChanged += OnProcessStateChanged;
            // The starting state comes from the service, so a boost still in place shows as
            // Boosted and only a restore is accepted first.
            BoostOrRestoreState = _gameBoostService.CheckIsBoosted() ? BoostOrRestoreState.Boosted : BoostOrRestoreState.Restored;

            MessengerInstance.Register<AddGameViewCloseNotifyMessage>(this, ReceivedAddGameViewCloseNotifyMessage);
            MessengerInstance.Register<GameRemovedNotifyMessage>(this, ReceivedGameRemovedNotifyMessage);

            // Not awaited: the constructor returns while the scan runs, and ScanGamesAsync logs
            // its own failures.
            ScanGamesAsync();
        }

        #region Games

        public const string ShowGameCollectionPropertyName = "ShowGameCollection";

        private ObservableCollection<Game> _showGameCollection;

        public ObservableCollection<Game> ShowGameCollection
        {
            get { return _showGameCollection; }
            private set
            {
                if (_showGameCollection != value)
                {
                    _showGameCollection = value;
                    RaisePropertyChanged(ShowGameCollectionPropertyName);
                }
            }
        }

        public const string CurrentSelectedGamePropertyName = "CurrentSelectedGame";

        private Game _currentSelectedGame;

        public Game CurrentSelectedGame
        {
            get { return _currentSelectedGame; }
            set
            {
                if (_currentSelectedGame != value)
                {
                    _currentSelectedGame = value;
                    RaisePropertyChanged(CurrentSelectedGamePropertyName);
                }
            }
        }

        public const string IsScanningPropertyName = "IsScanning";

        private bool _isScanning;

        public bool IsScanning
        {
            get { return _isScanning; }
            private set
            {
                if (_isScanning != value)
                {
                    _isScanning = value;
                    RaisePropertyChanged(IsScanningPropertyName);
                }
            }
        }

        /// <summary>
        /// 游戏列表刷新完成
        /// </summary>
        public event EventHandler GamesViewRefreshed;

        /// <summary>
        /// Returns a copy, so callers can enumerate it while ShowGameCollection changes.
        /// </summary>
        public List<Game> GetGames()
        {
            return ShowGameCollection.ToList();
        }

        /// <summary>
        /// 扫描本机游戏，并入用户添加的游戏
        /// </summary>
        public async Task ScanGamesAsync()
        {
            // A call made while a scan runs returns at once, without waiting for the running scan.
            if (IsScanning)
            {
                return;
            }

            IsScanning = true;
            try
            {
                var signatures = await IxtelinGameScanner.Instance.ScanGamesAsync();
                // Settings are read on the thread pool in the same order as the signatures, so
                // settings[i] belongs to signatures[i].
                var settings = await Task.Run(() => signatures.Select(IxtelinGameScanner.Instance.GetGameSettings).ToList());
                await DispatcherHelper.InvokeAsync(() =>
                {
                    for (int i = 0; i < signatures.Count; i++)
                    {
                        var signature = signatures[i];
                        // Only GUIDs not yet listed are added. A rescan adds no duplicates, and
                        // games already listed, including ones the user added, keep their objects.
                        if (!ShowGameCollection.Any(g => g.GUID == signature.EntryGUID))
                        {
                            ShowGameCollection.Add(ToGame(signature, settings[i]));
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMGameBox] ScanGamesAsync failed.\r\n{0}", ex), null, true);
            }
            finally
            {
                // Runs after success and failure alike, so the view always refreshes and a later
                // scan can start.
                IsScanning = false;
                OnGamesViewRefreshed();
            }
        }

        /// <summary>
        /// 由游戏签名和用户保存的设置（别名、启动参数、工作目录，可为 null）生成游戏
        /// </summary>
        private static Game ToGame(GameSignature signature, GameSettings settings)
        {
            // With no saved settings, every field falls back to the signature.
            settings = settings ?? new GameSettings();
            // Saved user values win over the signature. A non-empty alias replaces DisplayName and
            // a non-empty working directory replaces DefaultFolder. Launch params use ??, so even
            // an empty saved string wins, then the signature's params, then empty. OriginName
            // keeps the scanned name for lookups by name.
            var game = new Game
            {
                GUID = signature.EntryGUID,
                ID = signature.GameID,
                Name = string.IsNullOrEmpty(settings.ATT_DisplayAlias) ? signature.DisplayName : settings.ATT_DisplayAlias,
                OriginName = signature.DisplayName,
                LaunchExe = signature.LaunchExe,
                LaunchParams = settings.ATT_UserLaunchParams ?? signature.LaunchParams ?? string.Empty,
                LaunchUrl = signature.LaunchUrl ?? string.Empty,
                LauncherHelper = string.IsNullOrEmpty(signature.LaunchHelper) ? new List<string>() : new List<string> { signature.LaunchHelper },
                WorkPath = string.IsNullOrEmpty(settings.ATT_WorkingDirectory) ? signature.DefaultFolder : settings.ATT_WorkingDirectory,
                DisplayIconPath = signature.DisplayIconPath,
                CoverName = IxtelinGameScanner.GenerateGameCoverName(signature.DisplayName)
            };
            // The icon is built from the finished game object, and the save entry then copies the
            // cover name, display name and icon.
            game.IconSource = IxtelinGameScanner.Instance.GenerateGameIcon(game);
            game.GameSave.GameName = game.CoverName;
            game.GameSave.DisplayGameName = game.Name;
            game.GameSave.GameIcon = game.IconSource;
            return game;
        }

        private void OnGamesViewRefreshed()
        {
            var handler = GamesViewRefreshed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void ReceivedAddGameViewCloseNotifyMessage(AddGameViewCloseNotifyMessage msg)
        {
            // Only a closed add view that really added a game is handled.
            if (!msg.IsAddedGame || msg.LastAddGame == null)
            {
                return;
            }

            DispatcherHelper.InvokeAsync(() =>
            {
                // A game already listed is just selected again; a new one gets its save names set
                // before it is added.
                if (!ShowGameCollection.Contains(msg.LastAddGame))
                {
                    msg.LastAddGame.GameSave.GameName = msg.LastAddGame.CoverName;
                    msg.LastAddGame.GameSave.DisplayGameName = msg.LastAddGame.Name;
                    ShowGameCollection.Add(msg.LastAddGame);
                }
                CurrentSelectedGame = msg.LastAddGame;
                OnGamesViewRefreshed();
            });
        }

        private void ReceivedGameRemovedNotifyMessage(GameRemovedNotifyMessage msg)
        {
            if (!msg.IsGameRemoved || msg.RemovedGame == null)
            {
                return;
            }

            // The scanner drops the user game on the thread pool, not awaited, while the list
            // update runs on the dispatcher.
            Task.Run(() => IxtelinGameScanner.Instance.RemoveUserGame(msg.RemovedGame.GUID));
            DispatcherHelper.InvokeAsync(() =>
            {
                ShowGameCollection.Remove(msg.RemovedGame);
                // A removed selection is cleared, so LaunchGame cannot start the removed game.
                if (CurrentSelectedGame == msg.RemovedGame)
                {
                    CurrentSelectedGame = null;
                }
                OnGamesViewRefreshed();
            });
        }

        #endregion

        #region Game details

        /// <summary>
        /// 在游戏盒中选中并显示已安装的游戏
        /// </summary>
        public void ShowGameDetails(string gameName)
        {
            // Matches OriginName or Name case-insensitively and takes the first match. With no
            // match, the selection and navigation stay as they are.
            var game = ShowGameCollection.FirstOrDefault(g => string.Equals(g.OriginName, gameName, StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(g.Name, gameName, StringComparison.InvariantCultureIgnoreCase));
            if (game == null)
            {
                return;
            }

            CurrentSelectedGame = game;
            // Switches the main page to Games, then the games page to My Games.
            ViewModelLocator.MainNavigationVM.NavigateTo(MainNavigationType.Games);
            ViewModelLocator.GamesNavigationVM.NavigateTo(GamesNavigationType.MyGames);
        }

        #endregion

        #region LaunchGameCommand

        private RelayCommand _launchGameCommand;

        public ICommand LaunchGameCommand
        {
            // Created on first use; CanLaunchGame keeps it disabled while no game is selected.
            get { return _launchGameCommand ?? (_launchGameCommand = new RelayCommand(LaunchGame, CanLaunchGame)); }
        }

        private void LaunchGame()
        {
            // Captured so the tip handler later starts this game even if the selection has changed
            // meanwhile.
            var game = CurrentSelectedGame;
            if (game == null)
            {
                return;
            }

            // 存档正在同步时先提示：等待同步完成或立即启动
            var gameSave = game.GameSave;
            // The tip appears only for a selected save that is syncing right now; otherwise the
            // game starts at once.
            if (gameSave != null && gameSave.IsSelected && gameSave.SyncState == GameSaveSyncState.Syncing)
            {
                var tip = ViewModelLocator.SyncingGameSaveTipVM;
                tip.GameSave = gameSave;
                tip.TotalBytes = gameSave.TotalBytes;
                EventHandler<SyncingGameSaveTipVMCloseEventArgs> handler = null;
                handler = (s, e) =>
                {
                    // WaitForCompleted keeps the handler attached, so the game starts on a later
                    // close of the tip with another mode. Any other mode detaches the handler
                    // first, so the game starts only once.
                    if (e.Mode == SyncingGameSaveProcessMode.WaitForCompleted)
                    {
                        return;
                    }
                    tip.Close -= handler;
                    StartGame(game);
                };
                tip.Close += handler;
                ViewModelLocator.MainWindowVM.ShowModalWindow(tip, true);
                return;
            }

            StartGame(game);
        }

        private static void StartGame(Game game)
        {
            UtilityHelper.LaunchGame(game);
            // The play time is set after the launch call returns.
            game.RecentlyPlayedTime = DateTime.Now;
        }

        private bool CanLaunchGame()
        {
            return CurrentSelectedGame != null;
        }

        #endregion

        #region Boost & Restore

        public const string BoostOrRestoreStatePropertyName = "BoostOrRestoreState";

        private BoostOrRestoreState _boostOrRestoreState = BoostOrRestoreState.Restored;

        public BoostOrRestoreState BoostOrRestoreState
        {
            get { return _boostOrRestoreState; }
            private set
            {
                if (_boostOrRestoreState != value)
                {
                    _boostOrRestoreState = value;
                    RaisePropertyChanged(BoostOrRestoreStatePropertyName);
                }
            }
        }

        /// <summary>
        /// 加速。isShowMainWindow: 在主界面显示进度；isActivateMainWindow: 激活主界面；isViaSystrayWindow: 由托盘小窗口发起
        /// </summary>
        public Task<bool> StartBoostAsync(bool isShowMainWindow, bool isActivateMainWindow, bool isViaSystrayWindow)
        {
            return BoostOrRestoreAsync(true, isShowMainWindow, isActivateMainWindow, isViaSystrayWindow);
        }

        /// <summary>
        /// 还原。参数同 StartBoostAsync
        /// </summary>
        public Task<bool> StartRestoreAsync(bool isShowMainWindow, bool isActivateMainWindow, bool isViaSystrayWindow)
        {
            return BoostOrRestoreAsync(false, isShowMainWindow, isActivateMainWindow, isViaSystrayWindow);
        }

        private async Task<bool> BoostOrRestoreAsync(bool boost, bool isShowMainWindow, bool isActivateMainWindow, bool isViaSystrayWindow)
        {
            // Boost is accepted only from Restored and restore only from Boosted. A call during
            // Boosting or Restoring, or one already in the target state, returns false and does
            // nothing.
            if (BoostOrRestoreState != (boost ? BoostOrRestoreState.Restored : BoostOrRestoreState.Boosted))
            {
                return false;
            }

            BoostOrRestoreState = boost ? BoostOrRestoreState.Boosting : BoostOrRestoreState.Restoring;
            // The messenger hears the in-progress state here and the final state at the end.
            SendBoostAndRestoreNotifyMessage(isViaSystrayWindow);
            SetBoostStatus(boost ? BoostStatuses.Entering : BoostStatuses.Normal, 0);

            // The shared progress and balloon view models are reset to 0 and given the tip text
            // before the work starts.
            var progressVM = _progressVM = ViewModelLocator.BoostAndRestoreProgressVM;
            var balloonVM = _balloonVM = ViewModelLocator.RestoreProgressBalloonTipVM;
            string tip = UtilityHelper.GetStringResources(boost ? "Boost_BoostingTip" : "Boost_RestoringTip");
            progressVM.RestoreProgress = balloonVM.RestoreProgress = 0;
            progressVM.BoostOrRestoreTip = balloonVM.BoostOrRestoreTip = tip;
            // Showing the main window needs a running Application.
            if (isActivateMainWindow && Application.Current != null)
            {
                AppCommands.Show.Execute(null, Application.Current.MainWindow);
            }
            if (isShowMainWindow)
            {
                ViewModelLocator.MainWindowVM.ShowModalWindow(progressVM, true);
            }

            bool succeed = false;
            try
            {
                // Item1 of the service's result decides success; an exception counts as failure
                // and is logged.
                var result = boost ? await _gameBoostService.StartBoostAsync() : await _gameBoostService.RestoreFromBoostAsync();
                succeed = result.Item1 == OperateResult.Success;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMGameBox] {0} failed.\r\n{1}", boost ? "Boost" : "Restore", ex), null, true);
            }
            finally
            {
                // The progress window is closed in finally, so it does not stay open after an
                // exception.
                if (isShowMainWindow)
                {
                    ViewModelLocator.MainWindowVM.CloseModalWindow(progressVM);
                }
            }

            // boosted is true when a boost succeeds or a restore fails. Boost plus success gives
            // Boosted and 100, boost plus failure gives Restored and 0, restore plus success gives
            // Restored and 0, and restore plus failure stays Boosted with 100.
            bool boosted = boost == succeed;
            BoostOrRestoreState = boosted ? BoostOrRestoreState.Boosted : BoostOrRestoreState.Restored;
            SetBoostStatus(boosted ? BoostStatuses.Entered : BoostStatuses.Normal, boosted ? 100 : 0);
            SendBoostAndRestoreNotifyMessage(isViaSystrayWindow);
            return succeed;
        }

        private void SendBoostAndRestoreNotifyMessage(bool isViaSystrayWindow)
        {
            // IsStartFromLauncher of the selected game, or false when nothing is selected, travels
            // with the state.
            var game = CurrentSelectedGame;
            MessengerInstance.Send(new GameBoostAndRestoreNotifyMessage(BoostOrRestoreState,
                game != null && game.IsStartFromLauncher, false, isViaSystrayWindow));
        }

        private void SetBoostStatus(BoostStatuses status, int progress)
        {
            // Does nothing while the main window has no suspension view model.
            var suspension = ViewModelLocator.MainWindowVM.SuspensionVM;
            if (suspension != null)
            {
                suspension.BoostStatus.Status = status;
                suspension.BoostStatus.MainProgress = progress;
            }
        }

        private void OnBoostProgressChanged(object sender, BoostProgressChangedEventArgs e)
        {
            // _balloonVM is set together with _progressVM, so checking one covers both.
            if (_progressVM != null)
            {
                _progressVM.RestoreProgress = e.MainProgress;
                _balloonVM.RestoreProgress = e.MainProgress;
            }

            // The suspension view gets every figure from the event, not just the main progress.
            var suspension = ViewModelLocator.MainWindowVM.SuspensionVM;
            if (suspension != null)
            {
                var status = suspension.BoostStatus;
                status.MainProgress = e.MainProgress;
                status.FreeRAMProgress = e.FreeRAMProgress;
                status.SuspendProcessesProgress = e.SuspendProcessesProgress;
                status.FreedRAM = e.FreedRAM;
                status.SuspendedProcessesCount = e.SuspendedProcessesCount;
            }
        }

        /// <summary>
        /// 游戏盒中的游戏启动或退出时通知存档同步；自动加速：启动时加速，退出时还原
        /// </summary>
        private async void OnProcessStateChanged(object sender, ProcessStateChangedEventArgs e)
        {
            // Events without a process path cannot match a game and are ignored.
            if (e.Process == null || string.IsNullOrEmpty(e.Process.Path))
            {
                return;
            }

            // A copy of the list is searched. The process path is compared with LaunchExe
            // case-insensitively, and the first match wins.
            var game = ShowGameCollection.ToList().FirstOrDefault(g => string.Equals(g.LaunchExe, e.Process.Path, StringComparison.InvariantCultureIgnoreCase));
            if (game == null)
            {
                return;
            }

            // A nonzero Startup means the process started; zero means it exited.
            game.IsRunning = e.Process.Startup != 0;
            // The save sync hears of every start and exit, whether or not AutoBoost is on.
            MessengerInstance.Send(new NotificationMessage<SyncSaveGamesNotifyMessage>(new SyncSaveGamesNotifyMessage(game.OriginName,
                game.IsRunning ? GameRunState.Running : GameRunState.Exit, false, game.Name)));
            var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            if (userConfig == null || !userConfig.AutoBoost)
            {
                return;
            }

            // The state guard decides what happens next. A second game starting while Boosted gets
            // false, and the first listed game to exit restores even if another is still running.
            if (game.IsRunning)
            {
                await StartBoostAsync(false, false, false);
            }
            else
            {
                await StartRestoreAsync(false, false, false);
            }
        }

        private void OnNativeDllCrashed(object sender, NativeDllCrashedEventArgs e)
        {
            // Only the log file path is passed on.
            MessengerInstance.Send(new NotificationMessage<NativeDllCrashMessage>(new NativeDllCrashMessage(e.LogFilePath)));
        }

        #endregion
    }
}
