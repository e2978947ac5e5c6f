/*
 * A modal dialog's view model that offers a newsletter opt-in through three commands: show the
 * legal notice, subscribe, or close. Each command is a RelayCommand guarded by its own "during"
 * flag. The handler sets the flag, which raises CanExecuteChanged and PropertyChanged so the bound
 * control disables, and a finally block clears it. Subscribing sets IsSubscribeNewsLetter on the
 * shared wishlist-sync view model, raises Closed with IsSubscribe true and then closes the modal
 * window. Closing closes the window first and then raises Closed with false, so listeners tell the
 * outcome apart by the event args.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.GameStore;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.Games;
using Ixtelin.GameStore.Models;
using System.Runtime.ExceptionServices;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMNewsletterSubscription : BaseViewModel
    {
        public VMNewsletterSubscription()
        {
            // Each command is built once here, so the getters always return the same instance, and
            // each CanExecute delegate reads the matching flag.
            _showPrivacyPolicyCommand = new RelayCommand(ShowPrivacyPolicy, CanShowPrivacyPolicy);
            _subscribeCommand = new RelayCommand(Subscribe, CanSubscribe);
            _closeCommand = new RelayCommand(Close, CanClose);
        }

        public event EventHandler<NewsletterSubscriptionCloseArgs> Closed;
        private void OnClosed(NewsletterSubscriptionCloseArgs e)
        {
            // Copying the delegate to a local first means a handler that unsubscribes between the
            // null check and the call cannot cause a null reference.
            var handler = Closed;
            if (handler != null) handler(this, e);
        }

        #region 显示某某协议


        public const string IsDuringShowPrivacyPolicyPropertyName = "IsDuringShowPrivacyPolicy";
        /// <summary>
        /// True only while ShowPrivacyPolicy is running; the public property has no setter, and the
        /// flag changes only through SetIsDuringShowPrivacyPolicy.
        /// </summary>
        private bool _isDuringShowPrivacyPolicy = false;
        /// <summary>
        /// 是否在显示
        /// </summary>
        public bool IsDuringShowPrivacyPolicy
        {
            get { return _isDuringShowPrivacyPolicy; }
        }

        #region ShowPrivacyPolicyCommand

        private RelayCommand _showPrivacyPolicyCommand;
        public ICommand ShowPrivacyPolicyCommand
        {
            get { return _showPrivacyPolicyCommand; }
        }

        #region 处理程序

        private void ShowPrivacyPolicy()
        {
            try
            {
                SetIsDuringShowPrivacyPolicy(true);

                // The flag stays set only for the length of this call, so if ShowModalWindow
                // returns before the notice is dismissed, the command re-enables right away.
                ViewModelLocator.MainWindowVM.ShowModalWindow(new VMLegalNotice(), true);

            }
            catch (Exception ex)
            {
                // Failures are logged with the debug-only option and swallowed, so the user gets
                // no message here, unlike Subscribe.
                UtilityHelper.PrintLog(string.Format("[VMNewsletterSubscription] ShowPrivacyPolicy failed.{0}{1}", Environment.NewLine, ex), isOnlyDebug: true);
            }
            finally
            {
                // Clearing in finally keeps a failed attempt from leaving the command disabled for
                // good.
                SetIsDuringShowPrivacyPolicy(false);
            }
        }

        #endregion

        #region 可执行判断 与 执行状态更改

        /// <summary>
        /// 是否允许执行操作
        /// </summary>
        private bool CanShowPrivacyPolicy()
        {
            return !_isDuringShowPrivacyPolicy;
        }

        /// <summary>
        /// 更改状态
        /// </summary>
        private void SetIsDuringShowPrivacyPolicy(bool isDuring)
        {
            _isDuringShowPrivacyPolicy = isDuring;

            // CanExecuteChanged is raised before PropertyChanged, and both fire after the field is
            // written, so listeners read the new value.
            RaiseShowPrivacyPolicyCanExecuteChanged();
            RaisePropertyChanged(IsDuringShowPrivacyPolicyPropertyName);
        }

        /// <summary>
        /// 通知操作状态已更改
        /// </summary>
        private void RaiseShowPrivacyPolicyCanExecuteChanged()
        {
            if (_showPrivacyPolicyCommand != null) _showPrivacyPolicyCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #endregion

        #endregion

        #region 订阅


        public const string IsDuringSubscribePropertyName = "IsDuringSubscribe";
        private bool _isDuringSubscribe = false;
        /// <summary>
        /// 是否在订阅
        /// </summary>
        public bool IsDuringSubscribe
        {
            get { return _isDuringSubscribe; }
        }

        #region SubscribeCommand

        private RelayCommand _subscribeCommand;
        public ICommand SubscribeCommand
        {
            get { return _subscribeCommand; }
        }



        #region 处理程序

        private void Subscribe()
        {
            try
            {
                SetIsDuringSubscribe(true);

                // This is the whole subscription step: a flag on another view model fetched from
                // the locator.
                ViewModelLocator.GameStoreThirdpartWishlistSyncVM.IsSubscribeNewsLetter = true;

                // Closed is raised before the window closes. If a Closed handler throws, the catch
                // shows the failure tip and the window stays open.
                OnClosed(new NewsletterSubscriptionCloseArgs(true));
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMNewsletterSubscription] Subscribe failed.{0}{1}", Environment.NewLine, ex), isOnlyDebug: true);
                GameStoreController.ShowTipDialog("GameStore_SubscribeNewsletterFailed");
                // Returning skips CloseModalWindow below, leaving the dialog open for another try;
                // the finally block still runs first and re-enables the command.
                return;
            }
            finally
            {
                SetIsDuringSubscribe(false);
            }


            // Reached only on success, after finally has already cleared the flag.
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        #endregion

        #region 可执行判断 与 执行状态更改

        /// <summary>
        /// 是否允许执行操作
        /// </summary>
        private bool CanSubscribe()
        {
            return !_isDuringSubscribe;
        }

        /// <summary>
        /// 更改状态
        /// </summary>
        private void SetIsDuringSubscribe(bool isDuring)
        {
            _isDuringSubscribe = isDuring;

            RaiseSubscribeCanExecuteChanged();
            RaisePropertyChanged(IsDuringSubscribePropertyName);
        }

        /// <summary>
        /// 通知操作状态已更改
        /// </summary>
        private void RaiseSubscribeCanExecuteChanged()
        {
            if (_subscribeCommand != null) _subscribeCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #endregion

        #endregion

        #region 关闭


        public const string IsDuringClosePropertyName = "IsDuringClose";
        private bool _isDuringClose = false;
        /// <summary>
        /// 是否在关闭
        /// </summary>
        public bool IsDuringClose
        {
            get { return _isDuringClose; }
        }

        #region CloseCommand

        private RelayCommand _closeCommand;
        public ICommand CloseCommand
        {
            get { return _closeCommand; }
        }

        #region 处理程序

        private void Close()
        {
            try
            {
                SetIsDuringClose(true);

                // The window is closed before Closed(false) is raised, so if CloseModalWindow
                // throws, listeners never hear of the close and the error is only logged.
                ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                OnClosed(new NewsletterSubscriptionCloseArgs(false));
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMNewsletterSubscription] Close failed.{0}{1}", Environment.NewLine, ex), isOnlyDebug: true);
            }
            finally
            {
                SetIsDuringClose(false);
            }

        }

        #endregion

        #region 可执行判断 与 执行状态更改

        /// <summary>
        /// 是否允许执行操作
        /// </summary>
        private bool CanClose()
        {
            return !_isDuringClose;
        }

        /// <summary>
        /// 更改状态
        /// </summary>
        private void SetIsDuringClose(bool isDuring)
        {
            _isDuringClose = isDuring;

            RaiseCloseCanExecuteChanged();
            RaisePropertyChanged(IsDuringClosePropertyName);
        }

        /// <summary>
        /// 通知操作状态已更改
        /// </summary>
        private void RaiseCloseCanExecuteChanged()
        {
            if (_closeCommand != null) _closeCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #endregion

        #endregion
    }

    /// <summary>
    /// Carries the dialog outcome: Subscribe passes true and Close passes false. The property also
    /// has a public setter.
    /// </summary>
    public class NewsletterSubscriptionCloseArgs : EventArgs
    {
        public NewsletterSubscriptionCloseArgs(bool isSubscribe)
        {
            _isSubscribe = isSubscribe;
        }

        private bool _isSubscribe = false;
        public bool IsSubscribe
        {
            get { return _isSubscribe; }
            set { _isSubscribe = value; }
        }
    }

}
