/*
 * Drives the cloud-save page. It builds the list of games that have save folders, holds the link
 * to one third-party cloud drive, and keeps one sync processor per game. InitAsync restores the
 * stored drive, fills GameDetailCollection from the game box and syncs the selected games, then
 * repeats the list and sync step each time the game box refreshes. Selecting a game, relocating
 * its saves, resuming sync, linking a drive and migrating all end in SyncAsync. SyncAsync does
 * nothing unless a drive is linked, sync is not paused and the game is selected. Unlinking and
 * migrating cancel and drop every processor, so later syncs build fresh ones against the current
 * service. Changes to the link state and the drive kind are broadcast through the messenger.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Model.System;
    using Model.Utilities;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.System;
    using Ixtelin.Evnelia.Services.Utilities;
    using Ixtelin.Evnelia.ViewModel.Commons;
    using Ixtelin.Evnelia.ViewModel.Games;
    using Ixtelin.Evnelia.ViewModel.Settings;
    using Ixtelin.WPF.Library.MVVM.Command;
    using Ixtelin.WPF.Library.MVVM.Messaging;
    using Ixtelin.WPF.Library.MVVM.Threading;

    /// <summary>
    /// 云存档：游戏与存档路径、连接/断开/切换云盘、选择同步的游戏、手动设置存档位置、同步与冲突处理、迁移
    /// </summary>
    public class VMSaveGames : SlideBaseViewModel
    {
        /// <summary>
        /// Every change of IsGameSaveCloudLinked and GameSaveCloudType is sent on this token as a
        /// PropertyChangedMessage carrying the old and new values.
        /// </summary>
        public static readonly string PropertyChangedMessageToken = "VMSaveGamesPropertyChangedMessageToken";
        /// <summary>
        /// This and the next token carry the dialog requests of UnlinkCloudCommand and
        /// ChangeCloudAccountCommand. The receiver answers through the message callback.
        /// </summary>
        public static readonly string ShowUnlinkDropboxDialogMessageToken = "VMSaveGamesShowUnlinkDialogMessageToken";
        public static readonly string ShowChangeCloudAccountMessageToken = "VMSaveGamesShowChangeCloudAccountMessageToken";

        /// <summary>
        /// A processor is created on the first SyncAsync for a game and reused afterwards. Each one
        /// gets the cloud service that is current at that moment, so the map is emptied whenever
        /// the service is replaced.
        /// </summary>
        private readonly Dictionary<GameSave, GameSaveSyncProcesser> _processers = new Dictionary<GameSave, GameSaveSyncProcesser>();
        private GameSaveThirdPartyCloudService _syncThirdPartyCloudService;
        private bool _isGameSaveCloudLinked;
        /// <summary>
        /// This can hold a real kind while IsGameSaveCloudLinked is false: that happens when
        /// InitAsync finds a stored kind whose login is no longer valid.
        /// </summary>
        private GameSaveCloudKind _gameSaveCloudType = GameSaveCloudKind.NotInit;
        private bool _isBusy;
        /// <summary>
        /// InitAsync sets this once. It raises no notification of its own, but the IsBusy change at
        /// the end of InitAsync re-raises IsSyncReady.
        /// </summary>
        private bool _isConfigReady;
        /// <summary>
        /// True between a StopCheckTargetCloudSpace message and a CanCheckTargetCloudSpace message;
        /// SyncAsync skips every game in between.
        /// </summary>
        private bool _isSyncStopped;
        private RelayCommand<GameSave> _selectOrUnselectSingleGame;
        private RelayCommand _selectOrUnselectAllGamesCommand;
        private RelayCommand<GameSave> _openSaveGameLocationSettingsCommand;
        private RelayCommand<GameSaveCloudKind> _linkCloudCommand;
        private RelayCommand _unlinkCloudCommand;
        private RelayCommand<GameSaveCloudKind> _unlinkAndSwitchCloudCommand;
        private RelayCommand _changeCloudAccountCommand;

        public VMSaveGames()
        {
            this.Index = (int)UtilitiesNavigationType.SaveGames;
            this.GameDetailCollection = new ObservableCollection<GameSave>();
            // DialogMessages sent on the VMAccounts unlink token are answered by ShowUnlinkTip on
            // this page.
            this.MessengerInstance.Register<DialogMessage>(this, VMAccounts.UnlinkGameSaveCloudDialogMessageToken, this.ShowUnlinkTip);
            this.MessengerInstance.Register<NotificationMessage<GameSaveSyncState>>(this, this.ReceivedGameSaveSyncStateMessage);
            this.MessengerInstance.Register<NotificationMessage<SyncSaveGamesNotifyMessage>>(this, this.ReceivedSyncSaveGamesNotifyMessage);
            // Not awaited, so the constructor returns while the config loads, with IsBusy true
            // until loading ends.
            this.InitAsync();
        }

        #region Properties

        public ObservableCollection<GameSave> GameDetailCollection { get; private set; }

        public GameSaveThirdPartyCloudService SyncThirdPartyCloudService
        {
            get { return _syncThirdPartyCloudService; }
            private set { _syncThirdPartyCloudService = value; }
        }

        public bool IsGameSaveCloudLinked
        {
            get { return _isGameSaveCloudLinked; }
            private set
            {
                if (_isGameSaveCloudLinked != value)
                {
                    var old = _isGameSaveCloudLinked;
                    _isGameSaveCloudLinked = value;
                    this.RaiseAndBroadcast("IsGameSaveCloudLinked", old, value);
                }
            }
        }

        public GameSaveCloudKind GameSaveCloudType
        {
            get { return _gameSaveCloudType; }
            private set
            {
                if (_gameSaveCloudType != value)
                {
                    var old = _gameSaveCloudType;
                    _gameSaveCloudType = value;
                    this.RaiseAndBroadcast("GameSaveCloudType", old, value);
                }
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    this.RaisePropertyChanged("IsBusy");
                    // IsSyncReady depends on IsBusy, so it is raised together with it.
                    this.RaisePropertyChanged("IsSyncReady");
                }
            }
        }

        /// <summary>
        /// 已连接云盘、配置已读取且没有进行中的连接操作
        /// </summary>
        public bool IsSyncReady
        {
            get { return _isConfigReady && !IsBusy && IsGameSaveCloudLinked; }
        }

        public bool IsSelectedAllGames
        {
            // This is false on an empty list, so SelectOrUnselectAll then chooses to select and
            // has nothing to act on.
            get { return this.GameDetailCollection.Count > 0 && this.GameDetailCollection.All(g => g.IsSelected); }
        }

        #endregion

        #region Init & list

        private async void InitAsync()
        {
            this.IsBusy = true;
            try
            {
                // The token migration runs before the config and the stored drive kind are read.
                await GameSaveIxtelinCloudService.MigrateDropboxTokenAsync();
                _isConfigReady = await GameSaveIxtelinCloudService.InitIxtelinCloudConfigAsync();
                var kind = await GameSaveIxtelinCloudService.GetThirdPartCloudKind();
                if (kind != GameSaveCloudKind.NotInit)
                {
                    // A stored kind is recorded even when its login has expired. Only a logged-in
                    // service is kept, and only then is the drive marked as linked.
                    var service = new GameSaveThirdPartyCloudService(kind);
                    await service.SetClient();
                    this.GameSaveCloudType = kind;
                    if (service.IsLogin())
                    {
                        this.SyncThirdPartyCloudService = service;
                        this.IsGameSaveCloudLinked = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown. The list is still built below, with the
                // drive left unlinked.
                UtilityHelper.PrintLog(string.Format("[VMSaveGames] InitAsync failed.\r\n{0}", ex), null, true);
            }
            finally
            {
                this.IsBusy = false;
            }

            // The list is built through the dispatcher because GameDetailCollection is bound to
            // the view. Syncing starts only after the list is filled.
            await DispatcherHelper.InvokeAsync(this.UpdateList);
            this.SyncSelectedGames();

            // 游戏盒扫描完成或增删游戏后刷新存档列表
            var gameBox = DataRepository.Default["GameBoxVM"] as VMGameBox;
            // The refresh handler is subscribed once, and only if the game box view model is
            // already in the repository when initialisation ends.
            if (gameBox != null)
            {
                gameBox.GamesViewRefreshed += async (s, e) =>
                {
                    await DispatcherHelper.InvokeAsync(this.UpdateList);
                    this.SyncSelectedGames();
                };
            }
        }

        /// <summary>
        /// 由游戏盒中的游戏生成存档列表：存档路径取用户设置，否则取存档数据库
        /// </summary>
        public void UpdateList()
        {
            var gameBox = DataRepository.Default["GameBoxVM"] as VMGameBox;
            if (gameBox == null)
            {
                return;
            }

            // This only adds. Games already listed or with a null GameSave are skipped, and games
            // removed from the box stay in the list.
            foreach (var game in gameBox.GetGames())
            {
                var gameSave = game.GameSave;
                if (gameSave == null || this.GameDetailCollection.Contains(gameSave))
                {
                    continue;
                }

                gameSave.GameName = string.IsNullOrEmpty(gameSave.GameName) ? game.CoverName : gameSave.GameName;
                gameSave.DisplayGameName = game.Name;
                gameSave.GameIcon = game.IconSource;
                // ConverterName is the key under which the per-game sync config is read and
                // written. Here it equals GameName, which falls back to the cover name when empty.
                gameSave.ConverterName = gameSave.GameName;
                gameSave.RecentlyPlayedTime = game.RecentlyPlayedTime;

                var config = GameSaveIxtelinCloudService.GetIxtelinCloudConfig(gameSave.ConverterName);
                try
                {
                    // Folders saved by the user win over the save-path database. A config with
                    // zero SavePaths counts as none and falls through to the database lookup.
                    gameSave.GameSavesPath = config != null && config.SavePaths != null && config.SavePaths.Count > 0
                        ? config.SavePaths
                        : GameSaveSyncService.GetGameLocalSavesPath(gameSave.GameName).ToList();
                    gameSave.GameRegistyPath = GameSaveSyncService.GetGameRegistryInfo(gameSave.GameName).ToList();
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMSaveGames] Read save paths of {0} failed.\r\n{1}", gameSave.GameName, ex));
                    // If either lookup throws, the path list ends up empty, even when the first
                    // lookup had already succeeded.
                    gameSave.GameSavesPath = new List<GameSavePathInfo>();
                }
                // Selection comes only from the stored config, so a game without a config starts
                // unselected.
                gameSave.IsSelected = config != null && config.IsSync;

                // A game is listed only if it has a stored config or at least one known save
                // folder. Otherwise only the save-location dialog can add it.
                if (config != null || gameSave.GameSavesPath.Any())
                {
                    this.GameDetailCollection.Add(gameSave);
                }
            }

            this.RaisePropertyChanged("IsSelectedAllGames");
        }

        #endregion

        #region Select games

        public ICommand SelectOrUnselectSingleGame
        {
            get { return _selectOrUnselectSingleGame ?? (_selectOrUnselectSingleGame = new RelayCommand<GameSave>(this.SelectOrUnselectSingle, g => g != null)); }
        }

        private async void SelectOrUnselectSingle(GameSave gameSave)
        {
            // The state is toggled first, so the stored config and the sync or cancel below both
            // see the new value.
            gameSave.IsSelected = !gameSave.IsSelected;
            this.RaisePropertyChanged("IsSelectedAllGames");
            await GameSaveIxtelinCloudService.SetIxtelinCloudConfigAsync(new GameSaveSyncConfig(gameSave.ConverterName, gameSave.IsSelected, true,
                gameSave.GameSavesPath == null ? null : gameSave.GameSavesPath.ToList()));

            if (gameSave.IsSelected)
            {
                // With no drive linked, the selection is still stored, but SyncAsync returns
                // without syncing.
                await this.SyncAsync(gameSave);
            }
            else
            {
                await this.CancelSyncAsync(gameSave);
            }
        }

        public ICommand SelectOrUnselectAllGamesCommand
        {
            get { return _selectOrUnselectAllGamesCommand ?? (_selectOrUnselectAllGamesCommand = new RelayCommand(this.SelectOrUnselectAll)); }
        }

        private async void SelectOrUnselectAll()
        {
            // Example: with 3 listed games of which 2 are selected, IsSelectedAllGames is false,
            // so all 3 become selected. Only when every game is already selected does the command
            // clear them all.
            bool select = !this.IsSelectedAllGames;
            // This snapshot keeps the loop below independent of changes to the collection during
            // the awaits.
            var games = this.GameDetailCollection.ToList();
            games.ForEach(g => g.IsSelected = select);
            this.RaisePropertyChanged("IsSelectedAllGames");
            await GameSaveIxtelinCloudService.SetIxtelinCloudAllGamesSyncState(games);

            // Games are synced or cancelled one at a time, each awaited before the next starts.
            foreach (var game in games)
            {
                if (select)
                {
                    await this.SyncAsync(game);
                }
                else
                {
                    await this.CancelSyncAsync(game);
                }
            }
        }

        #endregion

        #region Save location

        public ICommand OpenSaveGameLocationSettingsCommand
        {
            get { return _openSaveGameLocationSettingsCommand ?? (_openSaveGameLocationSettingsCommand = new RelayCommand<GameSave>(this.OpenSaveGameLocationSettings, g => g != null)); }
        }

        private void OpenSaveGameLocationSettings(GameSave gameSave)
        {
            // The dialog view model is shared, so the handler below unsubscribes itself as soon as
            // Updating reaches it.
            var vm = ViewModelLocator.SaveGameLocationSettingVM;
            vm.Init(gameSave);
            EventHandler<VMSaveGameLocationSettingUpdateEventArgs> handler = null;
            handler = async (s, e) =>
            {
                vm.Updating -= handler;
                // A null argument carries no new paths and changes nothing.
                if (e == null)
                {
                    return;
                }

                // The new paths replace the game's list and are stored together with the current
                // selection. The game is added to the list if it was missing, then synced.
                gameSave.GameSavesPath = e.NewSavePathes;
                await GameSaveIxtelinCloudService.SetIxtelinCloudConfigAsync(new GameSaveSyncConfig(gameSave.ConverterName, gameSave.IsSelected, true, e.NewSavePathes));
                if (!this.GameDetailCollection.Contains(gameSave))
                {
                    this.GameDetailCollection.Add(gameSave);
                }
                await this.SyncAsync(gameSave);
            };
            vm.Updating += handler;
            ViewModelLocator.MainWindowVM.ShowModalWindow(vm, true);
        }

        #endregion

        #region Sync

        private async void SyncSelectedGames()
        {
            foreach (var gameSave in this.GameDetailCollection.Where(g => g.IsSelected).ToList())
            {
                await this.SyncAsync(gameSave);
            }
        }

        /// <summary>
        /// 同步一个游戏的存档（未连接云盘、未选中或同步已暂停时不做）
        /// </summary>
        public async Task SyncAsync(GameSave gameSave)
        {
            // Example: a selected game that arrives while _isSyncStopped is true returns here. It
            // is synced again when CanCheckTargetCloudSpace resumes all selected games.
            if (!this.IsGameSaveCloudLinked || _isSyncStopped || gameSave == null || !gameSave.IsSelected)
            {
                return;
            }

            GameSaveSyncProcesser processer;
            if (!_processers.TryGetValue(gameSave, out processer))
            {
                processer = new GameSaveSyncProcesser(new CurrentSyncGame { game = gameSave }, this.SyncThirdPartyCloudService);
                _processers[gameSave] = processer;
            }

            try
            {
                await processer.Sync();
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so one failing game does not stop the
                // loops that sync several games in turn.
                UtilityHelper.PrintLog(string.Format("[VMSaveGames] Sync {0} failed.\r\n{1}", gameSave.GameName, ex), null, true);
            }
        }

        private async Task CancelSyncAsync(GameSave gameSave)
        {
            GameSaveSyncProcesser processer;
            // A game that was never synced has no processor. A cancelled processor stays in the
            // map and is reused by the next sync of that game.
            if (_processers.TryGetValue(gameSave, out processer))
            {
                await processer.Cancel();
            }
        }

        private async Task CancelAllSyncAsync()
        {
            // The values are copied to a list so no await runs while the dictionary is being
            // enumerated. The Clear afterwards makes the next SyncAsync build processors against
            // the service current by then.
            foreach (var processer in _processers.Values.ToList())
            {
                await processer.Cancel();
            }
            _processers.Clear();
        }

        /// <summary>
        /// 再次同步有冲突的存档，由冲突提示让用户选择同步方向
        /// </summary>
        public async void ShowSyncConflictTip(GameSave gameSave, DateTime localTime, DateTime cloudTime)
        {
            if (gameSave == null)
            {
                return;
            }

            // The stored direction is cleared before syncing again. DateTime.MinValue for either
            // time keeps the value already stored: for example, a MinValue cloudTime updates only
            // ConflicLocalTime.
            gameSave.SyncDirectionWhenConfic = null;
            if (localTime != DateTime.MinValue)
            {
                gameSave.ConflicLocalTime = localTime;
            }
            if (cloudTime != DateTime.MinValue)
            {
                gameSave.ConflicCloudTime = cloudTime;
            }
            await this.SyncAsync(gameSave);
        }

        private async void ReceivedSyncSaveGamesNotifyMessage(NotificationMessage<SyncSaveGamesNotifyMessage> msg)
        {
            // The message names the game by Game.OriginName, not by ConverterName. No match means
            // no sync.
            var gameSave = this.GameDetailCollection.FirstOrDefault(g => g.Game != null && g.Game.OriginName == msg.Content.GameName);
            var config = gameSave == null ? null : GameSaveIxtelinCloudService.GetIxtelinCloudConfig(gameSave.ConverterName);
            // This reads as gameSave != null && (SyncImmediate || (config != null &&
            // config.IsSyncWhenGameRun)), so an immediate request syncs even without a stored
            // config.
            if (gameSave != null && (msg.Content.SyncImmediate || config != null && config.IsSyncWhenGameRun))
            {
                await this.SyncAsync(gameSave);
            }
        }

        private void ReceivedGameSaveSyncStateMessage(NotificationMessage<GameSaveSyncState> msg)
        {
            // Any other state leaves the flag unchanged.
            if (msg.Content == GameSaveSyncState.StopCheckTargetCloudSpace)
            {
                _isSyncStopped = true;
            }
            else if (msg.Content == GameSaveSyncState.CanCheckTargetCloudSpace)
            {
                _isSyncStopped = false;
                // Resuming syncs every selected game, including those skipped while sync was
                // stopped.
                this.SyncSelectedGames();
            }
        }

        #endregion

        #region Link / unlink / switch cloud

        public ICommand LinkCloudCommand
        {
            // The async lambda only awaits LinkGameSaveCloudAsync, which catches its own failures.
            get { return _linkCloudCommand ?? (_linkCloudCommand = new RelayCommand<GameSaveCloudKind>(async k => await this.LinkGameSaveCloudAsync(k), k => !this.IsBusy)); }
        }

        public async Task LinkGameSaveCloudAsync(GameSaveCloudKind cloudKind)
        {
            // NotInit names no drive, so nothing changes.
            if (cloudKind == GameSaveCloudKind.NotInit)
            {
                return;
            }

            this.IsBusy = true;
            try
            {
                var service = new GameSaveThirdPartyCloudService(cloudKind);
                // A failed or declined login leaves the previous service, kind and link state as
                // they were.
                if (await service.LoginAsync(true))
                {
                    await service.SetClient();
                    // The service is assigned before IsGameSaveCloudLinked turns true, so any
                    // SyncAsync that sees the drive as linked also finds the new service.
                    this.SyncThirdPartyCloudService = service;
                    this.GameSaveCloudType = cloudKind;
                    this.IsGameSaveCloudLinked = true;
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMSaveGames] LinkGameSaveCloudAsync failed.\r\n{0}", ex), null, true);
            }
            finally
            {
                this.IsBusy = false;
            }

            // This runs even after a failed link. SyncAsync then returns for each game unless a
            // drive is still linked.
            this.SyncSelectedGames();
        }

        public ICommand UnlinkCloudCommand
        {
            get
            {
                // The dialog content is empty; the receiver of the token decides what to show and
                // passes the user's answer to the callback.
                return _unlinkCloudCommand ?? (_unlinkCloudCommand = new RelayCommand(() =>
                    this.MessengerInstance.Send(new DialogMessage(string.Empty, async r =>
                    {
                        if (r == MessageBoxResult.OK)
                        {
                            await this.UnlinkGameSaveCloudAsync();
                        }
                    }), ShowUnlinkDropboxDialogMessageToken), () => this.IsGameSaveCloudLinked && !this.IsBusy));
            }
        }

        public async Task UnlinkGameSaveCloudAsync()
        {
            this.IsBusy = true;
            try
            {
                // Processors are cancelled and dropped before the session is cleared, so none
                // keeps running against a service whose session is gone.
                await this.CancelAllSyncAsync();
                if (this.SyncThirdPartyCloudService != null)
                {
                    this.SyncThirdPartyCloudService.ClearSession();
                }
                this.SyncThirdPartyCloudService = null;
                // NotInit is persisted, so the next InitAsync finds no drive to restore.
                await GameSaveIxtelinCloudService.SetThirdPartCloudKind(GameSaveCloudKind.NotInit);
                this.IsGameSaveCloudLinked = false;
                this.GameSaveCloudType = GameSaveCloudKind.NotInit;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMSaveGames] UnlinkGameSaveCloudAsync failed.\r\n{0}", ex), null, true);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// 设置里断开云盘：显示断开提示，结果交回设置页
        /// </summary>
        private void ShowUnlinkTip(DialogMessage msg)
        {
            var tip = ViewModelLocator.UnlinkCloundAccountTipVM;
            tip.CurrentCloudType = this.GameSaveCloudType;
            tip.ShowCancelButton = true;
            // Confirm maps to OK and any other result maps to Cancel, which reaches the settings
            // page through the message callback.
            tip.Closed += (s, e) => msg.Callback(e.Result == DialogResult.Confirm ? MessageBoxResult.OK : MessageBoxResult.Cancel);
            ViewModelLocator.MainWindowVM.ShowDialogWindow(tip);
        }

        /// <summary>
        /// 以同一种云盘的另一个账号重新连接
        /// </summary>
        public ICommand ChangeCloudAccountCommand
        {
            get
            {
                return _changeCloudAccountCommand ?? (_changeCloudAccountCommand = new RelayCommand(() =>
                    this.MessengerInstance.Send(new DialogMessage(string.Empty, async r =>
                    {
                        if (r == MessageBoxResult.OK)
                        {
                            // The kind is read before unlinking. UnlinkGameSaveCloudAsync resets
                            // GameSaveCloudType to NotInit, and LinkGameSaveCloudAsync would then
                            // return without doing anything.
                            var kind = this.GameSaveCloudType;
                            await this.UnlinkGameSaveCloudAsync();
                            await this.LinkGameSaveCloudAsync(kind);
                        }
                    }), ShowChangeCloudAccountMessageToken), () => this.IsGameSaveCloudLinked && !this.IsBusy));
            }
        }

        /// <summary>
        /// 断开当前云盘并切换到另一种云盘，存档迁移过去
        /// </summary>
        public ICommand UnlinkAndSwitchCloudCommand
        {
            // The command is disabled for the kind already in use, so the target is always a
            // different drive.
            get { return _unlinkAndSwitchCloudCommand ?? (_unlinkAndSwitchCloudCommand = new RelayCommand<GameSaveCloudKind>(this.UnlinkAndSwitchCloud, k => this.IsGameSaveCloudLinked && !this.IsBusy && k != this.GameSaveCloudType)); }
        }

        private void UnlinkAndSwitchCloud(GameSaveCloudKind targetKind)
        {
            var tip = ViewModelLocator.UnlinkAndSwitchCloudTipVM;
            tip.CurrentCloudType = this.GameSaveCloudType;
            tip.TargetCloudType = targetKind;
            tip.ShowCancelButton = true;
            tip.Closed += (s, e) =>
            {
                if (e.Result == DialogResult.Confirm)
                {
                    // Any result other than Confirm closes the tip without migrating.
                    this.StartMigrate(targetKind);
                }
            };
            tip.Show();
        }

        private void StartMigrate(GameSaveCloudKind targetKind)
        {
            var vm = ViewModelLocator.SaveGamesMigrateVM;
            // The migrate view model is shared. Clearn resets it before it is filled with this
            // page, the current service and both kinds, and it is reset again when the migration
            // ends.
            vm.Clearn();
            vm.SaveGameVM = this;
            vm.CurrentThirdPartyCloudService = this.SyncThirdPartyCloudService;
            vm.SourceCloudKind = this.GameSaveCloudType;
            vm.TargetCloudKind = targetKind;
            EventHandler<GameSaveMigrateNotifyMessage> handler = null;
            handler = async (s, msg) =>
            {
                // The hide state ends nothing: the handler stays subscribed and waits for a later
                // state.
                if (msg.State == MigrateNotifyState.hide)
                {
                    return;
                }

                vm.Closed -= handler;
                // Only a successful migration whose target service is logged in switches the page
                // over. Any other ending keeps the current drive.
                if (msg.State == MigrateNotifyState.success && vm.TargetThirdPartyCloudService != null && vm.TargetThirdPartyCloudService.IsLogin())
                {
                    // The old processors were built with the source service, so they are cancelled
                    // and dropped before the target becomes current.
                    await this.CancelAllSyncAsync();
                    await vm.TargetThirdPartyCloudService.SetClient();
                    this.SyncThirdPartyCloudService = vm.TargetThirdPartyCloudService;
                    this.GameSaveCloudType = vm.TargetCloudKind;
                    this.IsGameSaveCloudLinked = true;
                    this.SyncSelectedGames();
                }
                vm.Clearn();
            };
            vm.Closed += handler;
            ViewModelLocator.MainWindowVM.ShowModalWindow(vm, true);
        }

        #endregion

        private void RaiseAndBroadcast<T>(string propertyName, T oldValue, T newValue)
        {
            this.RaisePropertyChanged(propertyName);
            // IsSyncReady depends on both broadcast properties, so it is raised alongside each of
            // them.
            this.RaisePropertyChanged("IsSyncReady");
            this.MessengerInstance.Send(new PropertyChangedMessage<object>(this, oldValue, newValue, propertyName), PropertyChangedMessageToken);
            // The four commands' CanExecute depends on the link state and the drive kind. The
            // refresh goes through DispatcherHelper because these setters run after awaits.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                _linkCloudCommand?.RaiseCanExecuteChanged();
                _unlinkCloudCommand?.RaiseCanExecuteChanged();
                _unlinkAndSwitchCloudCommand?.RaiseCanExecuteChanged();
                _changeCloudAccountCommand?.RaiseCanExecuteChanged();
            });
        }
    }
}
