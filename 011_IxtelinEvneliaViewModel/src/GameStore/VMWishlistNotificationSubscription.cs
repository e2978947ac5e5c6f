/*
 * Two view models for game-store wishlist dialogs. The subscription dialog offers Close and
 * Subscribe. Each command sets its own busy flag, refreshes can-execute, and clears the flag in a
 * finally block. Subscribing turns on wishlist notifications in the wishlist sync view model and
 * closes the dialog only if that succeeds. The no-permission tip dialog closes itself and clears
 * the sync view model's list of URIs that lacked permission.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMWishlistNotificationSubscription : BaseViewModel
    {
        #region Close

        /// <summary>
        /// Exposed as a constant so the notification name and any binding use the same string.
        /// </summary>
        public const string IsDuringClosePropertyName = "IsDuringClose";

        private bool _isDuringClose = false;
        public bool IsDuringClose
        {
            get { return _isDuringClose; }
        }

        private RelayCommand _closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(Close, CanClose);
                }

                return _closeCommand;
            }
        }

        /// <summary>
        /// Any exception from closing is logged and swallowed; the finally block re-enables the
        /// command either way.
        /// </summary>
        private void Close()
        {
            try
            {
                // Set before closing, so CanClose rejects a second invocation while this one runs.
                SetIsDuringClose(true);
                ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[VMWishlistNotificationSubscription] Close failed.\r\n{ex}");
            }
            finally
            {
                SetIsDuringClose(false);
            }
        }

        private bool CanClose()
        {
            return !_isDuringClose;
        }

        private void SetIsDuringClose(bool isDuring)
        {
            _isDuringClose = isDuring;
            RaiseCloseCanExecuteChanged();
            RaisePropertyChanged(IsDuringClosePropertyName);
        }

        private void RaiseCloseCanExecuteChanged()
        {
            if (_closeCommand != null)
            {
                _closeCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region Subscribe

        public const string IsDuringSubscribePropertyName = "IsDuringSubscribe";

        private bool _isDuringSubscribe = false;
        public bool IsDuringSubscribe
        {
            get { return _isDuringSubscribe; }
        }

        private RelayCommand _subscribeCommand;

        public ICommand SubscribeCommand
        {
            get
            {
                if (_subscribeCommand == null)
                {
                    _subscribeCommand = new RelayCommand(Subscribe, CanSubscribe);
                }

                return _subscribeCommand;
            }
        }

        private void Subscribe()
        {
            try
            {
                SetIsDuringSubscribe(true);
                // Assigning the flag on the wishlist sync view model is the whole subscription
                // step; an exception from it counts as failure.
                ViewModelLocator.GameStoreThirdpartWishlistSyncVM.IsEnableWishlistNotification  = true;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[VMWishlistNotificationSubscription] Subscribe failed.\r\n{ex}");
                GameStoreController.ShowTipDialog("GameStore_SetWishlistNotificationFailed");
                // On failure the dialog stays open after the tip is shown, and the finally block
                // still clears the busy flag before returning.
                return;
            }
            finally
            {
                SetIsDuringSubscribe(false);
            }
            // Reached only when the assignment did not throw, after the busy flag has been
            // cleared.
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        private bool CanSubscribe()
        {
            return !_isDuringSubscribe;
        }

        private void SetIsDuringSubscribe(bool isDuring)
        {
            _isDuringSubscribe = isDuring;
            RaiseSubscribeCanExecuteChanged();
            RaisePropertyChanged(IsDuringSubscribePropertyName);
        }

        private void RaiseSubscribeCanExecuteChanged()
        {
            if (_subscribeCommand != null)
            {
                _subscribeCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion
    }

    /// <summary>
    /// Backs the tip shown when wishlist sync lacks permission; both paths close the tip and empty
    /// the sync view model's NoPermessoinWebUri list when it exists.
    /// </summary>
    public class VMWishlistSyncNoPermessionTip:BaseViewModel
    {
        #region Close

        private RelayCommand _closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new RelayCommand(() =>
                {
                    ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                    //点关闭按钮则弹窗消失，没有任何权限的方供应商的网址不再请求
                    if (ViewModelLocator.GameStoreThirdpartWishlistSyncVM.NoPermessoinWebUri != null)
                    {
                        ViewModelLocator.GameStoreThirdpartWishlistSyncVM.NoPermessoinWebUri.Clear();
                    }

                }));
            }
        }
        public List<string> Uri { get; set; }

        /// <summary>
        /// Marks the permission problem handled by clearing HasNopermession and the URI list. It
        /// then closes the tip through CloseCommand, which clears the list again; that is harmless
        /// because the list is already empty.
        /// </summary>
        public void SetPermessionDealed()
        {
            ViewModelLocator.GameStoreThirdpartWishlistSyncVM.HasNopermession = false;
            if (ViewModelLocator.GameStoreThirdpartWishlistSyncVM.NoPermessoinWebUri != null)
            {
                ViewModelLocator.GameStoreThirdpartWishlistSyncVM.NoPermessoinWebUri.Clear();
            }
            // Executed directly with a null parameter, bypassing any can-execute check.
            CloseCommand.Execute(null);
        }
        #endregion
    }
}
