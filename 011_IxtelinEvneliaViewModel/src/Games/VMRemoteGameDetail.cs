/*
 * Modal detail view model for a remote game. It exposes the game, whether an open-in-browser
 * button is shown, and three commands: close, remove from list and open web page. Each command has
 * a busy flag set around its work; its CanExecute reads that flag, and CanExecuteChanged is raised
 * on each change so bound controls disable while the work runs. Removal awaits the service and
 * then closes the modal through the main window view model, and Close is disabled while a removal
 * is running. Failures are logged, and a failed removal also shows a tip dialog.
 */
using System;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.GameStore.Models;
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.Games;
using Ixtelin.Evnelia.ViewModel.GameStore;
using System.Diagnostics;

namespace Ixtelin.Evnelia.ViewModel.Games
{
    public class VMRemoteGameDetail : BaseViewModel
    {
        public const string GamePropertyName = "Game";
        Game _game;

        public const string IsShowOpenButtonPropertyName = "IsShowOpenButton";
        bool _isShowOpenButton;

        RelayCommand _closeCommand;
        bool _isDuringClose;

        public const string IsDuringRemoveFromListPropertyName = "IsDuringRemoveFromList";
        bool _isDuringRemoveFromList;
        RelayCommand _removeFromListCommand;

        RelayCommand _openWebCommand;

        bool _isDuringOpenWeb;

        public VMRemoteGameDetail(Game remoteGame)
        {
            _game = remoteGame;

            _closeCommand = new RelayCommand(Close, CanClose);
            _removeFromListCommand = new RelayCommand(RemoveFromList, CanRemoveFromList);
            _openWebCommand = new RelayCommand(OpenWeb, CanOpenWeb);

            // The flag is computed once from the URL at construction. A null, empty or
            // whitespace-only URL such as "  " gives false, and assigning Game later does not
            // recompute it.
            _isShowOpenButton = !String.IsNullOrWhiteSpace(remoteGame.UserOwnedGamePlatformUrl);
        }

        public Game Game
        {
            get { return _game; }
            set
            {
                // Assigning the same game returns early without raising a notification.
                if (_game == value)
                {
                    return;
                }

                _game = value;
                RaisePropertyChanged(GamePropertyName);
            }
        }

        public bool IsShowOpenButton
        {
            get { return _isShowOpenButton; }
            set
            {
                if (_isShowOpenButton == value)
                {
                    return;
                }

                _isShowOpenButton = value;
                RaisePropertyChanged(IsShowOpenButtonPropertyName);
            }
        }

        public ICommand CloseCommand { get { return _closeCommand; } }

        void Close()
        {
            try
            {
                // Marking the close as busy first disables CloseCommand during the call, so a
                // second click cannot re-enter. The finally block clears the flag even if closing
                // throws.
                SetIsDuringClose(true);
                ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(String.Format("[VMRemoteGameDetail] Close failed.\r\n{0}", ex));
            }
            finally
            {
                SetIsDuringClose(false);
            }
        }

        bool CanClose()
        {
            // Close is also blocked during a removal, so the modal cannot be dismissed while the
            // service call is pending.
            return !(_isDuringClose || _isDuringRemoveFromList);
        }

        void SetIsDuringClose(bool isDuring)
        {
            _isDuringClose = isDuring;
            RaiseCloseCanExecuteChanged();
        }

        void RaiseCloseCanExecuteChanged()
        {
            if (_closeCommand != null)
            {
                _closeCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsDuringRemoveFromList { get { return _isDuringRemoveFromList; } }

        public ICommand RemoveFromListCommand
        {
            get { return _removeFromListCommand; }
        }

        async void RemoveFromList()
        {
            try
            {
                // Setting the flag first disables RemoveFromListCommand and tells the view through
                // IsDuringRemoveFromList.
                SetIsDuringRemoveFromList(true);

                // Close runs only if this await completes without throwing. A failure skips
                // straight to the catch and the modal stays open.
                await NotInstalledGameService.Default.RemoveOwnedGame(_game);

                Close();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(String.Format("[VMRemoteGameDetail] RemoveFromList failed.\r\n{0}", ex));

                // The string is passed to the dialog helper as given, after the exception has been
                // logged.
                GameStoreController.ShowTipDialog("Games_FailedToRemoveGame");
            }
            finally
            {
                // This runs after Close has already happened on success, so the flag is cleared
                // even when the modal is gone.
                SetIsDuringRemoveFromList(false);
            }
        }

        bool CanRemoveFromList()
        {
            return !_isDuringRemoveFromList;
        }

        void SetIsDuringRemoveFromList(bool isDuring)
        {
            _isDuringRemoveFromList = isDuring;
            RaiseRemoveFromListCanExecuteChanged();
            // Unlike the other two flags, this one is also published as a property so the view can
            // bind to removal progress.
            RaisePropertyChanged(IsDuringRemoveFromListPropertyName);
        }

        void RaiseRemoveFromListCanExecuteChanged()
        {
            if (_removeFromListCommand != null)
            {
                _removeFromListCommand.RaiseCanExecuteChanged();
            }
        }

        public ICommand OpenWebCommand
        {
            get { return _openWebCommand; }
        }

        void OpenWeb()
        {
            try
            {
                SetIsDuringOpenWeb(true);

                // The URL is handed to the shell to open in its default handler. Any failure to
                // start it is caught and logged by the handler below.
                Process.Start(_game.UserOwnedGamePlatformUrl);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(String.Format("[VMRemoteGameDetail] OpenWeb failed.\r\n{0}", ex));
            }
            finally
            {
                SetIsDuringOpenWeb(false);
            }
        }

        bool CanOpenWeb()
        {
            return !_isDuringOpenWeb;
        }

        void SetIsDuringOpenWeb(bool isDuring)
        {
            _isDuringOpenWeb = isDuring;
            RaiseOpenWebCanExecuteChanged();
        }

        void RaiseOpenWebCanExecuteChanged()
        {
            if (_openWebCommand != null)
            {
                _openWebCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
