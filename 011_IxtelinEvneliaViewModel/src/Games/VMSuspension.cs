/*
 * View model for a small floating suspension window that offers boost, restore, close,
 * show-main-window and exit actions. It reads UserConfig from DataRepository at construction and
 * uses it to place the window on load, record its position, and mark the window as closed. Boost
 * and Restore look up the game box view model in DataRepository and call its async start methods,
 * showing and activating the main window only when that window is not minimized. Close and Exit
 * both go through the main window view model, and Exit then runs the application Close command.
 * SaveWindowLocation needs a window attached by ViewLoaded.
 */
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System;
using System.Windows;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.Games
{
	public class VMSuspension : BaseViewModel
    {
        /// <summary>
        /// Taken from the repository entry "UserConfig". The as-cast leaves it null if the entry is
        /// missing or of another type. ViewLoaded and SaveWindowLocation read it without a null
        /// check.
        /// </summary>
        UserConfig _userConfig;

        Window _view;

        #region Constructors
        public VMSuspension()
        {
            _boostCommand = new RelayCommand(Boost, CanBoost);
            _restoreCommand = new RelayCommand(Restore, CanRestore);
            _closeSuspensionWindowCommand = new RelayCommand(CloseSuspensionWindow, CanCloseSuspensionWindow);
            _showMainWindowCommand = new RelayCommand(ShowMainWindow, CanShowMainWindow);
            _exitCommand = new RelayCommand(Exit, CanExit);

            // The status starts as Normal.
            _boostStatus = new BoostStatus { Status = BoostStatuses.Normal };

            var db = DataRepository.Default["UserConfig"];

            _userConfig = db as UserConfig;
        }

        public void ViewLoaded(Window view)
        {
            _view = view;

            // Point is a struct, so the adjustments below change only this local copy and never
            // the saved config value.
            Point point = _userConfig.SuspensionWindowLocation;

            // A NaN coordinate means no saved position, so the window goes near the bottom-right
            // corner, 10 units from the edges. For example, a 1920-wide screen and a 300-wide
            // window give X = 1610. ActualWidth and ActualHeight must already be measured when
            // this runs.
            if (double.IsNaN(point.X))
            {
                point.X = SystemParameters.FullPrimaryScreenWidth - view.ActualWidth - 10;
            }
            if (double.IsNaN(point.Y))
            {
                point.Y = SystemParameters.FullPrimaryScreenHeight - view.ActualHeight - 10;
            }

            // The computed default is applied to the window but not written back to UserConfig.
            view.Top = point.Y;
            view.Left = point.X;
        }

        public void ViewUnloaded()
        {
            _view = null;
        }

        public void SaveWindowLocation()
        {
            Window window = _view;

            // This copies the current Left and Top into the config object only; nothing here
            // persists it.
            _userConfig.SuspensionWindowLocation = new Point(window.Left, window.Top);
        }
        #endregion Constructors
        
        #region BoostStatus

        public const string BoostStatusPropertyName = "BoostStatus";

        private BoostStatus _boostStatus;

        public BoostStatus BoostStatus
        {
            get
            {
                return _boostStatus;
            }
            set
            {
                if (_boostStatus == value)
                {
                    return;
                }

                _boostStatus = value;
                RaisePropertyChanged(BoostStatusPropertyName);
            }
        }

        #endregion BoostStatus

        #region BoostCommand

        RelayCommand _boostCommand;

        public ICommand BoostCommand
        {
            get
            {
                return _boostCommand;
            }
        }

        bool _boostBusy;

        async void Boost()
        {
            try
            {
                // CanBoost reads this flag.
                _boostBusy = true;

                var gameBoxVM = DataRepository.Default["GameBoxVM"] as VMGameBox;

                // If the main window is minimized, the boost runs without showing or activating
                // it; otherwise the boost shows and activates it.
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    // If the repository has no VMGameBox, gameBoxVM is null; this call then
                    // throws, and the catch logs the exception.
                    await gameBoxVM.StartBoostAsync(isShowMainWindow: false, isActivateMainWindow: false, isViaSystrayWindow: false);
                }
                else
                {
                    await gameBoxVM.StartBoostAsync(isShowMainWindow: true, isActivateMainWindow: true, isViaSystrayWindow: false);
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMSuspension] Boost failed.\r\n{0}", ex));
            }
            finally
            {
                // The flag is cleared and CanExecute is refreshed whether the boost succeeded or
                // failed.
                _boostBusy = false;
                RaiseCanBoost();
            }
		}

        bool CanBoost()
        {
            return !_boostBusy;
        }

        void RaiseCanBoost()
        {
            _boostCommand.RaiseCanExecuteChanged();
        }

        #endregion BoostCommand

        #region RestoreCommand

        RelayCommand _restoreCommand;

        public ICommand RestoreCommand
        {
            get
            {
                return _restoreCommand;
            }
        }

        bool _restoreBusy;

        async void Restore()
        {
            try
            {
                // Restore follows the same pattern as Boost, with its own flag and command, so one
                // can run while the other is busy.
                _restoreBusy = true;
                var gameBoxVM = DataRepository.Default["GameBoxVM"] as VMGameBox;

                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    await gameBoxVM.StartRestoreAsync(isShowMainWindow: false, isActivateMainWindow: false, isViaSystrayWindow: false);
                }
                else
                {
                    await gameBoxVM.StartRestoreAsync(isShowMainWindow: true, isActivateMainWindow: true, isViaSystrayWindow: false);
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMSuspension] Restore failed.\r\n{0}", ex));
            }
            finally
            {
                // The flag is cleared and CanExecute is refreshed whether the restore succeeded or
                // failed.
                _restoreBusy = false;
                RaiseCanRestore();
            }
		}

        bool CanRestore()
        {
            return !_restoreBusy;
        }

        void RaiseCanRestore()
        {
            _restoreCommand.RaiseCanExecuteChanged();
        }

        #endregion RestoreCommand

        #region CloseSuspensionWindowCommand

        RelayCommand _closeSuspensionWindowCommand;

        public ICommand CloseSuspensionWindowCommand
        {
            get
            {
                return _closeSuspensionWindowCommand;
            }
        }

        void CloseSuspensionWindow()
        {
            // The window is closed first. Then, if a config is present, the closed state is
            // recorded and an async save is started without awaiting, so this method returns
            // before the save finishes.
            ViewModelLocator.MainWindowVM.CloseSuspensionWindow();

            if (_userConfig != null)
            {
                _userConfig.IsOpenSuspensionWindow = false;

                ConfigService.SaveUserConfigAsync(_userConfig);
            }
        }

        bool CanCloseSuspensionWindow()
        {
            return true;
        }

        #endregion CloseSuspensionWindowCommand

        #region ShowMainWindowCommand

        RelayCommand _showMainWindowCommand;

        public ICommand ShowMainWindowCommand
        {
            get
            {
                return _showMainWindowCommand;
            }
        }

        void ShowMainWindow()
        {
            // Runs the application's Show routed command with a null parameter, targeting the main
            // window.
            Ixtelin.Evnelia.Model.System.AppCommands.Show.Execute(null, Application.Current.MainWindow);
        }

        bool CanShowMainWindow()
        {
            return true;
        }

        #endregion ShowMainWindowCommand

        #region ExitCommand

        RelayCommand _exitCommand;

        public ICommand ExitCommand
        {
            get
            {
                return _exitCommand;
            }
        }

        void Exit()
        {
            // The suspension window is closed before the application Close command runs. Unlike
            // CloseSuspensionWindow, this path does not change IsOpenSuspensionWindow or save the
            // config.
            ViewModelLocator.MainWindowVM.CloseSuspensionWindow();
            Ixtelin.Evnelia.Model.System.AppCommands.Close.Execute(null, Application.Current.MainWindow);
        }

        bool CanExit()
        {
            return true;
        }

        #endregion ExitCommand
    }
}
