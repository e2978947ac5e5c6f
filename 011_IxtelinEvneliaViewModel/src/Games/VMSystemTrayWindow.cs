/*
 * Drives the system tray mini window. It takes the shared VMGameBox stored under the "GameBoxVM"
 * key of DataRepository, listens to its property changes and refresh events, and turns them into
 * state calls on the ISystemTrayWindow view. ViewLoaded attaches the view and ViewUnloaded
 * detaches it; every call to the view is queued through its Dispatcher with BeginInvoke and
 * skipped while no view is attached. Commands let the user open the main window, boost, restore,
 * launch a game or cancel an installation, and a successful boost or restore is reported to Google
 * Analytics and the bigdata detect module. When the repository entry is replaced, the old game box
 * is unbound before the new one is bound.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Ixtelin.Emily.Common;
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model.DataTracking;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.VR;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.DataTracking;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Evnelia.ViewModel.Games;
using Ixtelin.Storage;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using IxtelinCortex.GoogleAnalytics;
using Ixtelin.Evnelia.Services.SSO;

#endregion

namespace Ixtelin.Evnelia.ViewModel.Games
{
    public class VMSystemTrayWindow : BaseViewModel
    {
        #region Fields & Properties

        /// <summary>
        /// Null before ViewLoaded and after ViewUnloaded. Every view helper checks it, so state
        /// changes made while it is null are dropped until ViewLoaded resyncs them.
        /// </summary>
        private ISystemTrayWindow _view;

        /// <summary>
        /// Null when the repository has no VMGameBox under the key. The properties and commands
        /// below then fall back to empty or disabled results.
        /// </summary>
        private VMGameBox _gameBox;

        /// <summary>
        /// True while a boost or restore awaits the game box. It makes CanBoost and CanRestore
        /// false, so a second click cannot start another run.
        /// </summary>
        private bool _boostOrRestoreBusy;

		public const string GamesPropertyName = "Games";

		/// <summary>
		/// Gets the Games.
		/// </summary>
		public ObservableCollection<Game> Games
		{
			get
			{
				// GameBoxPropertyChanged forwards ShowGameCollection changes of the game box as
				// changes of this property.
				return _gameBox == null ? null : _gameBox.ShowGameCollection;
			}
		}


		public const string BoostOrRestoreStatePropertyName = "BoostOrRestoreState";

		public BoostOrRestoreState BoostOrRestoreState
		{
			get
			{
				// Reports Restored when no game box is bound, which matches the Restored view
				// state that UnbindGameBox sets.
				return _gameBox == null ? BoostOrRestoreState.Restored : _gameBox.BoostOrRestoreState;
			}
		}

        /// <summary>
        /// 显示主界面
        /// </summary>
        private RelayCommand _showWindowCommand;
        public ICommand ShowWindowCommand
        {
            get
            {
                // Created on first read and cached, so bindings and RaiseCanExecuteChanged callers
                // share one instance. The other commands follow the same pattern.
                return _showWindowCommand ?? (_showWindowCommand = new RelayCommand(ShowWindow, CanShowWindow));
            }
        }

        private void ShowWindow()
        {
            AppCommands.Show.Execute(null, Application.Current.MainWindow);
            ViewHide();

            CollectWindowShowViaSystrayMiniWindow();
        }

        private bool CanShowWindow()
        {
            return true;
        }

        /// <summary>
		/// 游戏恢复
		/// </summary>
        private RelayCommand _restoreCommand;
        public ICommand RestoreCommand
        {
            get
            {
                return _restoreCommand ?? (_restoreCommand = new RelayCommand(Restore, CanRestore));
            }
        }

        /// <summary>
        /// async void, so control returns to the caller at the first await. Failures of the game
        /// box call are caught and logged here, and result stays false, so no analytics are sent.
        /// </summary>
        private async void Restore()
        {
            if (_gameBox == null)
            {
                return;
            }

            ViewHide();
            bool result = false;

            try
            {
                // Set and announced before the await so the command stays disabled for the whole
                // run. The finally block clears it even when the call throws.
                _boostOrRestoreBusy = true;

                RaiseCanRestore();
                // A minimized main window is left in the background: the restore then neither
                // shows nor activates it. In any other state the window is shown and activated.
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    //非激活状态启动
                    result = await _gameBox.StartRestoreAsync(isShowMainWindow : false, isActivateMainWindow : false, isViaSystrayWindow: true);
                }
                else
                {
                    //激活状态启动
                    result = await _gameBox.StartRestoreAsync(isShowMainWindow : true, isActivateMainWindow : true, isViaSystrayWindow : true);
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMSystemTrayWindow] Restore failed.\r\n{0}", ex));
            }
            finally
            {
                _boostOrRestoreBusy = false;
                RaiseCanRestore();
            }

            // Analytics and the bigdata record run only after a successful restore. A bigdata
            // failure is logged and does not change the result.
            if(result)
            {
                SendRestoreDataToGoogleAnalytics();
                try
                {
                    var boostDetect = DCSService.GetDetectModule<IBoostDetectModule>();
                    if (boostDetect != null)
                    {
                        //bigdata update
                        boostDetect.Restore(null, RestoreTypes.ManuallyViaSystray);
                    }
                }
                catch(Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMSystemTrayWindow] Restore collect bigdata failed.\r\n{0}", ex));
                }
            }
        }

        private bool CanRestore()
        {
            // Restore is offered only in the Boosted state, and never while a run is pending or
            // while no game box is bound.
            return !_boostOrRestoreBusy && _gameBox != null && _gameBox.BoostOrRestoreState == BoostOrRestoreState.Boosted;
        }

        private void RaiseCanRestore()
        {
            if (_restoreCommand != null)
            {
                _restoreCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
		/// 加速
		/// </summary>
        private RelayCommand _boostCommand;
        public ICommand BoostCommand
        {
            get
            {
                return _boostCommand ?? (_boostCommand = new RelayCommand(Boost, CanBoost));
            }
        }

        /// <summary>
        /// Same flow as Restore, using StartBoostAsync. A successful boost is recorded through
        /// Google Analytics and through BeginBoost on the detect module.
        /// </summary>
        private async void Boost()
        {
            if (_gameBox == null)
            {
                return;
            }

            ViewHide();
            bool result = false;

            try
            {
                _boostOrRestoreBusy = true;

                RaiseCanBoost();
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    //非激活状态启动
                    result = await _gameBox.StartBoostAsync(isShowMainWindow: false, isActivateMainWindow: false, isViaSystrayWindow: true);
                }
                else
                {
                    //激活状态启动
                    result = await _gameBox.StartBoostAsync(isShowMainWindow: true, isActivateMainWindow: true, isViaSystrayWindow: true);
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMSystemTrayWindow] Boost failed.\r\n{0}", ex));
            }
            finally
            {
                _boostOrRestoreBusy = false;
                RaiseCanBoost();
            }

            if(result)
            {
                SendBoostDataToGoogleAnalytics();
                try
                {
                    var boostDetect = DCSService.GetDetectModule<IBoostDetectModule>();
                    if (boostDetect != null)
                    {
                        //bigdata update
                        boostDetect.BeginBoost(null, BoostTypes.ManuallyViaSystray);
                    }
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMSystemTrayWindow] Boost collect bigdata failed.\r\n{0}", ex));
                }
            }
        }

        private bool CanBoost()
        {
            // Boost is offered only in the Restored state. The Boosting and Restoring states
            // disable both Boost and Restore.
            return !_boostOrRestoreBusy && _gameBox != null && _gameBox.BoostOrRestoreState == BoostOrRestoreState.Restored;
        }

        private void RaiseCanBoost()
        {
            if (_boostCommand != null)
            {
                _boostCommand.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Fire-and-forget: callers do not wait for the hit, and any exception is logged here
        /// instead of reaching them. The restore, launch and show senders work the same way.
        /// </summary>
        private async void SendBoostDataToGoogleAnalytics()
        {
            try
            {
                await CortexGAHitsTracker.Instance.SendBoostStartSystrayHitAsync();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("VMSystemTrayWindow SendBoostDataToGoogleAnalytics failed.\r\n{0}", ex));
            }
        }

        private async void SendRestoreDataToGoogleAnalytics()
        {
            try
            {
                await CortexGAHitsTracker.Instance.SendBoostRestoreSystrayHitAsync();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("VMSystemTrayWindow SendRestoreDataToGoogleAnalytics failed.\r\n{0}", ex));
            }
        }
        /// <summary>
        /// 启动游戏
        /// </summary>
        private RelayCommand<Game> _launchGameCommand;
        public ICommand LaunchGameCommand
        {
            get
            {
                return _launchGameCommand ?? (_launchGameCommand = new RelayCommand<Game>(LaunchGame, CanLaunchGame));
            }
        }

        private void LaunchGame(Game game)
        {
            try
            {
                // A game with an Installation must be installed and executable; a game without one
                // skips these checks. Any exception in the launch steps is logged, not rethrown.
                if (game == null || _gameBox == null) return;

                if (game.Installation != null)
                {
                    var wrapper = game.Installation.Wrapper;
                    if (!wrapper.IsInstalled) return;   // installed or not
                    if (!wrapper.CanExecute) return;    // executable or not
                }
                
                game.IsStartFromMinWindow = true;
                ShowWindow();
                ViewHide();
                // LaunchGameCommand is executed with a null parameter, so the game is passed
                // through CurrentSelectedGame, which must be set just before the call.
                _gameBox.CurrentSelectedGame = game; //将点击的game设置为 CurrentSelectedGame.
                _gameBox.LaunchGameCommand.Execute(null);
                SendGameLaunchDataToGoogleAnalytics(game.OriginName);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("LaunchGame failed: {0}", ex));
            }
        }

        private bool CanLaunchGame(Game game)
        {
            // Install state is not checked here; LaunchGame checks it when it runs.
            return game != null && _gameBox != null;
        }

        private async void SendGameLaunchDataToGoogleAnalytics(string gameName)
        {
            try
            {
                await CortexGAHitsTracker.Instance.SendLaunchGameFromSystrayHitAsync(gameName);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("VMSystemTrayWindow SendGameLaunchDataToGoogleAnalytics failed.\r\n{0}", ex));
            }
        }

        /// <summary>
        /// 取消安装
        /// </summary>
        private RelayCommand<Game> _cancelInstallationCommand;
        public ICommand CancelInstallationCommand
        {
            get
            {
                return _cancelInstallationCommand ?? (_cancelInstallationCommand = new RelayCommand<Game>(CancelInstallation, CanCancelInstallation));
            }
        }

        /// <summary>
        /// Only the game is null-checked here. The Installation and its Wrapper are required by
        /// CanCancelInstallation, and the wrapper Model must be a VRModel or the cast throws.
        /// </summary>
        private void CancelInstallation(Game game)
        {
            if (game == null) return;

            VRService.Default.Cancel(((VRModel)game.Installation.Wrapper.Model).ID);
        }

        private bool CanCancelInstallation(Game game)
        {
            if (game == null || game.Installation == null) return false;

            // Cancelling is allowed only while the installation wrapper is not idle.
            return !game.Installation.Wrapper.IsIdle;
        }

        #endregion

        #region Constructions

        public VMSystemTrayWindow()
        {
            // The "as" cast yields null when the key holds another type or no value; BindGameBox
            // then only requests the loading state.
            _gameBox = DataRepository.Default["GameBoxVM"] as VMGameBox;

            // Runs before any view is attached, so its view calls are dropped; ViewLoaded repeats
            // the state sync.
            BindGameBox();
            DataRepository.Default.ValueChanged += DataRepositoryValueChanged;

            Messenger.Default.Register<UserLoginStateChangeMessage>(this, "AccountServiceUserLoginStateChangeMessage",
                RecieveUserLoginStateChangeMessage);
        }

        #endregion

        #region ViewAction

        public void ViewLoaded(ISystemTrayWindow view)
        {
            IxtelinUser user = MainStorage.Instance.CurrentUser;
            // Stored before the state calls below, because each of them does nothing while _view
            // is null.
            _view = view;
            // Without a logged-in user or a game box, the window stays in the loading state.
            // Otherwise the scanning state, boost state and games list are copied from the game
            // box.
            if (_gameBox == null || user == null)
            {
                ViewStateToLoading();
            }
            else
            {
                ViewStateFromIsScanning(_gameBox.IsScanning);
                ViewStateFormBoostOrRestoreState(_gameBox.BoostOrRestoreState);

                ViewRefreshGamesView();
            }

			// Force property changed, for covering missed property changed event.
			BeginRaisePropertyChanged(string.Empty);
        }

        public void ViewUnloaded()
        {
            _view = null;
        }

        public void BeginRaisePropertyChanged(string propertyName)
        {
            // Raised on the view's dispatcher thread; with no view attached, the change is not
            // raised at all.
            ViewBeginInvoke(() => RaisePropertyChanged(propertyName));
        }

        /// <summary>
        /// Three independent recordings, each with its own error handling so that one failure does
        /// not stop the others: a Google Analytics hit, a bigdata window event that is then written
        /// to file, and a realtime WindowShowData record tagged with the tray trigger source.
        /// </summary>
        private async void CollectWindowShowViaSystrayMiniWindow()
        {
            //googleanalytics
            SendShowViaSystrayToGoogleAnalytics();

			//bigdata
		    try
		    {
		        IWindowDetectModule windowDetect = DCSService.GetDetectModule<IWindowDetectModule>();
		        if (windowDetect != null)
		        {
		            //bigdata update
		            windowDetect.ShowViaSystrayMinWindow();

                    await windowDetect.TrySerializeAvroDataToFileAync();
		        }
		    }
		    catch(Exception ex)
		    {
                UtilityHelper.PrintLog(string.Format("[VMSystemTrayWindow] CollectWindowShowViaSystrayMiniWindow bigdata failed.\r\n{0}", ex));
            }

			//realtime
		    try
		    {
		        DataTrackingClient client = DataTrackingService.Default.GetClient(false);

		        WindowShowData data = new WindowShowData();
				data.TriggerSource = @"systray_min_window";

                //realtime update
                await client.PutRecordAsync(data);
		    }
		    catch (Exception ex)
		    {
                UtilityHelper.PrintLog(string.Format("[VMSystemTrayWindow] CollectWindowShowViaSystrayMiniWindow realtime failed.\r\n{0}", ex));
            }
        }

        private async void SendShowViaSystrayToGoogleAnalytics()
        {
            try
            {
                await CortexGAHitsTracker.Instance.SendOpenMainUIFromSystrayHitAsync();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("VMSystemTrayWindow SendShowViaSystrayToGoogleAnalytics failed.\r\n{0}", ex));
            }
        }
        
        #endregion

		#region Event Handles

		private void DataRepositoryValueChanged(object sender, DataRepositoryValueChangedEventArgs e)
		{
            // The old box is unbound first so its events stop reaching this instance, and then the
            // new value, which may be null, is bound.
            if(e.Key == "GameBoxVM")
            {
                UnbindGameBox();
                _gameBox = e.Value as VMGameBox;
                BindGameBox();
            }
		}

        private void RecieveUserLoginStateChangeMessage(UserLoginStateChangeMessage msg)
        {
		    // Only a logout changes the view. A login leaves it in its current state until game
		    // box events or ViewLoaded update it.
		    if (msg.IsLogin) return;
            ViewStateToLoading();
        }

        #region Bind & Unbind GameBox

        private void BindGameBox()
        {
            if (_gameBox == null)
            {
                ViewStateToLoading();
                return;
            }

			// The view is synced from the current values before subscribing, so it does not wait
			// for the next property change.
			ViewStateFromIsScanning(_gameBox.IsScanning);
            ViewStateFormBoostOrRestoreState(_gameBox.BoostOrRestoreState);

            _gameBox.PropertyChanged += GameBoxPropertyChanged;
            _gameBox.GamesViewRefreshed += GameBoxGamesViewRefreshed;

            BeginRaisePropertyChanged(GamesPropertyName);
            ViewRefreshGamesView();
        }

        private void UnbindGameBox()
        {
            if (_gameBox == null) return;

            _gameBox.PropertyChanged -= GameBoxPropertyChanged;
            _gameBox.GamesViewRefreshed -= GameBoxGamesViewRefreshed;
            // From here on, Games returns null and BoostOrRestoreState returns Restored, which the
            // queued property change and view states reflect.
            _gameBox = null;

            BeginRaisePropertyChanged(GamesPropertyName);
            ViewStateToLoading();
            ViewStateToRestored();
        }

        private void GameBoxGamesViewRefreshed(object sender, EventArgs e)
        {
            ViewRefreshGamesView();
        }

        private void GameBoxPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores events that arrive after the box was unbound.
            if (_gameBox == null) return;

			if (e.PropertyName == "IsScanning")
			{
				ViewStateFromIsScanning(_gameBox.IsScanning);
			}
			else if (e.PropertyName == "ShowGameCollection")
			{
				BeginRaisePropertyChanged(GamesPropertyName);
			}
            else if(e.PropertyName == BoostOrRestoreStatePropertyName)
            {
				// The game box property name is matched against this class's constant, so both
				// must stay "BoostOrRestoreState".
				BeginRaisePropertyChanged(BoostOrRestoreStatePropertyName);
                ViewStateFormBoostOrRestoreState(_gameBox.BoostOrRestoreState);
            }
		}

        private void ViewStateFormBoostOrRestoreState(BoostOrRestoreState state)
        {
            switch (state)
            {
                case BoostOrRestoreState.Boosting:
                    ViewStateToBoosting();
                    break;
                case BoostOrRestoreState.Boosted:
                    ViewStateToBoosted();
                    break;
                case BoostOrRestoreState.Restoring:
                    ViewStateToRestoring();
                    break;
                case BoostOrRestoreState.Restored:
                    ViewStateToRestored();
                    break;
                // Any other value is shown as Restored.
                default:
                    ViewStateToRestored();
                    break;
            }
        }

		private void ViewStateFromIsScanning(bool isScanning)
		{
			if (isScanning)
			{
				ViewStateToLoading();
			}
			else
			{
				ViewStateToLoaded();
			}
		}

        #endregion

        #endregion

        #region View Action

        private void ViewStateToBoosting()
        {
            if (_view != null)
            {
                // _view is checked again inside the queued action because ViewUnloaded may clear
                // it before the dispatcher runs the action. The other view helpers do the same.
                ViewBeginInvoke(() => { if (_view != null) _view.StateToBoosting(); });
            }
        }

        private void ViewStateToBoosted()
        {
            if (_view != null)
            {
                ViewBeginInvoke(() => { if (_view != null) _view.StateToBoosted(); });
            }
        }

        private void ViewStateToRestored()
        {
            if(_view != null)
            {
                ViewBeginInvoke(() => { if (_view != null) _view.StateToRestored(); });
            }
        }

        private void ViewStateToRestoring()
        {
            if (_view != null)
            {
                ViewBeginInvoke(() => { if (_view != null) _view.StateToRestoring(); });
            }
        }

        private void ViewStateToLoading()
        {
            if(_view != null)
            {
                ViewBeginInvoke(() => { if (_view != null) _view.StateToLoading(); });
            }
        }

        private void ViewStateToLoaded()
        {
            if(_view != null)
            {
                ViewBeginInvoke(() => { if (_view != null) _view.StateToLoaded(); });
            }
        }

        private void ViewRefreshGamesView()
        {
            if(_view != null)
            {
                ViewBeginInvoke(() => { if (_view != null) _view.RefreshGamesView(); });
            }
        }

        private void ViewHide()
        {
            if (_view != null)
            {
                ViewBeginInvoke(() => { if (_view != null) _view.ViewHide(); });
            }
        }

        private void ViewBeginInvoke(Action action)
        {
            if(_view != null)
            {
                // BeginInvoke only queues the action and returns at once, so view updates run
                // later, in queue order, on the view's thread.
                _view.Dispatcher.BeginInvoke(action, new object[0]);
            }
        }
        #endregion
    }
}
