/*
 * Backs the log-in page: account and password, the remember-me flag, the result of the last
 * attempt and the new-account tip. Editing either field clears the shown result and re-evaluates
 * LoginCommand, and IsProcessing disables the command while LoginAsync runs.
 * IsShowCreateNewAccountTip opens and closes the tip as a modal window.
 */
using System;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.SSO
{
    /// <summary>
    /// The log-in page. A successful log-in makes the account service send UserLoginStateChangeMessage, on which
    /// the start shows the main navigation; AutoSignIn remembers the log-in for the next start (AppConfig.AutoSignIn).
    /// </summary>
    public class VMLogin : BaseViewModel
    {
        private readonly IAccountService _accountService;
        private VMCreateAccountSucceedTip _createAccountSucceedTipVM;

        public VMLogin(IAccountService accountService)
        {
            _accountService = accountService;

            // Fields are set directly, so these first values raise no change and leave
            // ValidateMessage as it is. A missing AppConfig leaves them null and false.
            var appConfig = DataRepository.Default["AppConfig"] as AppConfig;
            if (appConfig != null)
            {
                _account = appConfig.UserAccount;
                _autoSignIn = appConfig.AutoSignIn;
            }
        }

        #region Account

        public const string AccountPropertyName = "Account";

        private string _account;

        public string Account
        {
            get { return _account; }
            set
            {
                if (_account != value)
                {
                    _account = value;
                    RaisePropertyChanged(AccountPropertyName);
                    // Typing clears the last result, so an old error does not show against changed
                    // input.
                    ValidateMessage = SSOStatus.Succeed;
                    RaiseCanLogin();
                }
            }
        }

        #endregion

        #region Password

        public const string PasswordPropertyName = "Password";

        private string _password;

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged(PasswordPropertyName);
                    // Same as for Account: an edit clears the last result and re-evaluates the
                    // command.
                    ValidateMessage = SSOStatus.Succeed;
                    RaiseCanLogin();
                }
            }
        }

        #endregion

        #region AutoSignIn

        public const string AutoSignInPropertyName = "AutoSignIn";

        private bool _autoSignIn;

        public bool AutoSignIn
        {
            get { return _autoSignIn; }
            set
            {
                if (_autoSignIn != value)
                {
                    _autoSignIn = value;
                    RaisePropertyChanged(AutoSignInPropertyName);
                }
            }
        }

        #endregion

        #region IsShowCreateNewAccountTip

        public const string IsShowCreateNewAccountTipPropertyName = "IsShowCreateNewAccountTip";

        private bool _isShowCreateNewAccountTip;

        /// <summary>
        /// Shows, over the log-in page, the tip that the account was just created.
        /// </summary>
        public bool IsShowCreateNewAccountTip
        {
            get { return _isShowCreateNewAccountTip; }
            set
            {
                if (_isShowCreateNewAccountTip == value)
                {
                    return;
                }
                _isShowCreateNewAccountTip = value;
                RaisePropertyChanged(IsShowCreateNewAccountTipPropertyName);

                // true shows the tip with the current Account and passes a callback that sets this
                // property back to false.
                if (value)
                {
                    _createAccountSucceedTipVM = ViewModelLocator.CreateAccountSucceedTipVM;
                    _createAccountSucceedTipVM.Account = Account;
                    ViewModelLocator.MainWindowVM.ShowModalWindow(_createAccountSucceedTipVM, true, () => IsShowCreateNewAccountTip = false);
                }
                else if (_createAccountSucceedTipVM != null)
                {
                    // Only a tip this view model opened is closed, and the field is cleared before
                    // closing.
                    VMCreateAccountSucceedTip tipVM = _createAccountSucceedTipVM;
                    _createAccountSucceedTipVM = null;
                    ViewModelLocator.MainWindowVM.CloseModalWindow(tipVM);
                }
            }
        }

        #endregion

        #region ValidateMessage

        public const string ValidateMessagePropertyName = "ValidateMessage";

        /// <summary>
        /// Starts as Succeed, meaning there is nothing to show.
        /// </summary>
        private SSOStatus _validateMessage = SSOStatus.Succeed;

        /// <summary>
        /// The result of the last log-in; Succeed while there is nothing to tell.
        /// </summary>
        public SSOStatus ValidateMessage
        {
            get { return _validateMessage; }
            set
            {
                if (_validateMessage != value)
                {
                    _validateMessage = value;
                    RaisePropertyChanged(ValidateMessagePropertyName);
                }
            }
        }

        #endregion

        #region IsProcessing

        public const string IsProcessingPropertyName = "IsProcessing";

        private bool _isProcessing;

        public bool IsProcessing
        {
            get { return _isProcessing; }
            private set
            {
                if (_isProcessing != value)
                {
                    _isProcessing = value;
                    RaisePropertyChanged(IsProcessingPropertyName);
                    // CanLogin depends on IsProcessing, so the command updates whenever it
                    // changes.
                    RaiseCanLogin();
                }
            }
        }

        #endregion

        #region Commands

        private RelayCommand _loginCommand;

        public RelayCommand LoginCommand
        {
            get { return _loginCommand ?? (_loginCommand = new RelayCommand(Login, CanLogin)); }
        }

        private bool CanLogin()
        {
            // A whitespace-only account is rejected; the password only has to be non-empty, so
            // spaces count.
            return !IsProcessing && !string.IsNullOrWhiteSpace(Account) && !string.IsNullOrEmpty(Password);
        }

        private async void Login()
        {
            // Rechecked here, so a direct call while processing or with empty fields does nothing.
            if (!CanLogin())
            {
                return;
            }
            IsProcessing = true;

            // Saved by the start with the logged-in account.
            var appConfig = DataRepository.Default["AppConfig"] as AppConfig;
            // The flag is written to AppConfig before the attempt, so it stays set even if the
            // log-in fails.
            if (appConfig != null)
            {
                appConfig.AutoSignIn = AutoSignIn;
            }

            try
            {
                // The account is trimmed; the password is sent as typed.
                SSOStatus status = await _accountService.LoginAsync(Account.Trim(), Password, AutoSignIn);
                ValidateMessage = status;
                if (status == SSOStatus.Succeed)
                {
                    // On success the tip closes and the password is emptied.
                    IsShowCreateNewAccountTip = false;
                    Password = string.Empty;
                    ValidateMessage = status;
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMLogin] log-in failed.\r\n{0}", ex), null, true);
                // An exception shows to the user as SystemError.
                ValidateMessage = SSOStatus.SystemError;
            }
            finally
            {
                // Re-enables the command whatever the outcome.
                IsProcessing = false;
            }
        }

        private RelayCommand _createAccountCommand;

        public RelayCommand CreateAccountCommand
        {
            get
            {
                return _createAccountCommand ?? (_createAccountCommand = new RelayCommand(() =>
                {
                    // The tip is hidden before the create-account page replaces this one in
                    // SignUpOrLoginVM.
                    IsShowCreateNewAccountTip = false;
                    ViewModelLocator.SignUpOrLoginVM.ActiveVM = ViewModelLocator.CreateAccountVM;
                }));
            }
        }

        private void RaiseCanLogin()
        {
            // The command exists only after LoginCommand is first read; before that there is
            // nothing to notify.
            if (_loginCommand != null)
            {
                _loginCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion
    }
}
