/*
 * Backs the account sign-up form. The four bound inputs feed CanExecuteCreate, which enables the
 * create command only when all are filled, the terms are accepted and no request is running.
 * Running the command validates the email, the password length and the password match in that
 * order, and stops at the first failure with an SSOStatus in ValidateMessage. It then shows a
 * modal progress window while the account service creates the account. On success the login view
 * model is prefilled with the same credentials and made the active page of the sign-up-or-login
 * host.
 */
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.WPF.Library.Helper;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.SSO
{
    public class VMCreateAccount : BaseViewModel
    {
        /// <summary>
        /// Injected service that creates the account in CreateAccountAndLogin.
        /// </summary>
        private IAccountService _accountService;

        public VMCreateAccount(IAccountService accountService)
        {
            this._accountService = accountService;
        }

        /// <summary>
        /// Set while a create request is awaited, so CanExecuteCreate disables the command and a
        /// second submit cannot start; it is reset on both the exception path and the normal path.
        /// </summary>
        private bool _isProcessing = false;

        #region Account

        public const string AccountPropertyName = "Account";

        protected string _account;

        public string Account
        {
            get { return this._account; }

            set
            {
                if (this._account != value)
                {
                    this._account = value;
                    this.RaisePropertyChanged(AccountPropertyName);
                    // Re-checked on each edit, so a shown status is cleared once the text becomes
                    // a valid address; this check never sets an error itself.
                    CheckValidAccount();
                }
            }
        }

        #endregion Account

        #region Password

        public const string PasswordPropertyName = "Password";

        protected string _password;

        public virtual string Password
        {
            get { return this._password; }

            set
            {
                if (this._password != value)
                {
                    this._password = value;
                    this.RaisePropertyChanged(PasswordPropertyName);
                    CheckValidPassword();
                }
            }
        }

        #endregion Password

        #region ConfirmPassword

        public const string ConfirmPasswordPropertyName = "ConfirmPassword";

        private string _confirmPassword;

        public string ConfirmPassword
        {
            get { return this._confirmPassword; }

            set
            {
                if (this._confirmPassword != value)
                {
                    this._confirmPassword = value;
                    this.RaisePropertyChanged(VMCreateAccount.ConfirmPasswordPropertyName);
                    // Uses the same combined check as Password, since a match depends on both
                    // fields.
                    CheckValidPassword();
                }
            }
        }

        #endregion ConfirmPassword

        #region AcceptTerms

        public const string AcceptTermsPropertyName = "AcceptTerms";

        private bool _acceptTerms;

        public bool AcceptTerms
        {
            get { return this._acceptTerms; }

            set
            {
                if (this._acceptTerms != value)
                {
                    this._acceptTerms = value;
                    this.RaisePropertyChanged(AcceptTermsPropertyName);
                }
            }
        }

        #endregion AcceptTerms

        #region ValidateMessage

        public const string ValidateMessagePropertyName = "ValidateMessage";

        /// <summary>
        /// Undefined is the value the validators assign when a check passes.
        /// </summary>
        private SSOStatus _validateMessage =  SSOStatus.Undefined ;

        public SSOStatus ValidateMessage
        {
            get
            {
                return this._validateMessage;
            }

            set
            {
                if (this._validateMessage != value)
                {
                    this._validateMessage = value;
                    this.RaisePropertyChanged(VMCreateAccount.ValidateMessagePropertyName);
                }
            }
        }

        #endregion ValidateMessage

        #region Commands

        public RelayCommand CreateAndLoginCommand
        {
            get
            {
                if (_createAndLoginCommand == null)
                {
                    _createAndLoginCommand = new RelayCommand(() =>
                    {
                        this.CreateAccountAndLogin();
                    }, () =>
                    {
                        return this.CanExecuteCreate();
                    });
                }
                return _createAndLoginCommand;
            }
        }

        /// <summary>
        /// Checks only presence, the accepted terms and the busy flag; length, format and match are
        /// enforced later in CreateAccountAndLogin, so the command can be enabled for input that is
        /// still rejected there.
        /// </summary>
        private bool CanExecuteCreate()
        {
            if (string.IsNullOrEmpty(this.Account) || string.IsNullOrEmpty(this.Password) || string.IsNullOrEmpty(this.ConfirmPassword) || !this.AcceptTerms || _isProcessing)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// async void because it runs as a command action that nothing awaits, so exceptions from
        /// the service are caught here rather than passed to a caller.
        /// </summary>
        private async void CreateAccountAndLogin()
        {
            // Each validator sets ValidateMessage, and the early returns mean only the first
            // failing rule is reported.
            if (!this.ValidateAccount())
            {
                return;
            }

            if (!this.ValidatePassword())
            {
                return;
            }

            if (!this.ValidateConfirmPassword())
            {
                return;
            }

            this._isProcessing = true;
            var progressWnd = ViewModelLocator.ProgressViewVM;
            progressWnd.ProgressTip = UtilityHelper.GetStringResources(@"SSO_CreateAccount");
            // The progress text comes from the string resource SSO_CreateAccount; the window stays
            // open until the finally block below closes it.
            ViewModelLocator.MainWindowVM.ShowModalWindow(progressWnd, true, null);

            SSOStatus status;
            try
            {
                status = await _accountService.CreateNewAccountAsync(this.Account, this.Password);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMCreateAccount] create account failed.\r\n{0}", ex), null, true);
                this.ValidateMessage = SSOStatus.SystemError;
                this._isProcessing = false;
                return;
            }
            finally
            {
                // Runs after a successful await and also before the return in the catch, so the
                // progress window is closed on every path out of the try.
                ViewModelLocator.MainWindowVM.CloseModalWindow(progressWnd);
            }

            // The service's status is shown as returned, including statuses other than Succeed.
            this.ValidateMessage = status;

            if (status == SSOStatus.Succeed)
            {
                var loginVM = ViewModelLocator.LoginVM;
                // Prefills the login form with the new credentials and turns on its new-account
                // tip before the host switches to it.
                loginVM.Account = this.Account;
                loginVM.Password = this.Password;
                loginVM.IsShowCreateNewAccountTip = true;
                
                (ViewModelLocator.MainWindowVM.ActiveVM as VMSignUpOrLogin).ActiveVM = loginVM;
            }
            this._isProcessing = false;
        }

        public ICommand CancelCreateAccountCommand
        {

            get
            {
                if (_cancelCreateAccountCommand == null)
                {
                    _cancelCreateAccountCommand = new RelayCommand(() =>
                    {
                        (ViewModelLocator.MainWindowVM.ActiveVM as VMSignUpOrLogin).ActiveVM = ViewModelLocator.LoginVM;
                    });
                }
                return _cancelCreateAccountCommand;
            }
        }

        #region Private Fields For Commands

        private RelayCommand _createAndLoginCommand;
        private RelayCommand _cancelCreateAccountCommand;

        #endregion Private Fields For Commands

        #endregion Commands

        #region Validation

        /// <summary>
        /// Turns a failed format check into the InvalidEmail status, which CheckValidAccount alone
        /// never assigns.
        /// </summary>
        private bool ValidateAccount()
        {
            bool status = CheckValidAccount();
            if (!status)
            {
                this.ValidateMessage = SSOStatus.InvalidEmail;
            }
            return status;
        }

        private bool CheckValidAccount()
        {
            if (Account.IsValidEmailAddress())
            {
                this.ValidateMessage = SSOStatus.Undefined;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both fields need at least 8 characters: a 7-character password such as abcdefg yields
        /// PasswordLengthError, while an 8-character one passes.
        /// </summary>
        private bool ValidatePassword()
        {
            if (string.IsNullOrEmpty(Password) 
                || Password.Length < 8
                || string.IsNullOrEmpty(ConfirmPassword)
                || ConfirmPassword.Length < 8
                )
            {
                this.ValidateMessage = SSOStatus.PasswordLengthError;
                return false;
            }
            this.ValidateMessage = SSOStatus.Undefined;
            return true;
        }

        private bool ValidateConfirmPassword()
        {
            // Case-sensitive string equality; it is reached only after ValidatePassword has
            // confirmed that both fields are non-empty.
            if (ConfirmPassword.Equals(Password))
            {
                this.ValidateMessage = SSOStatus.Undefined;
                return true;
            }
            ValidateMessage = SSOStatus.PasswordNotMath;
            return false;
        }

        /// <summary>
        /// Check run from the setters: it returns true and clears the status only when both fields
        /// have at least 8 characters (Length &gt; 7) and are equal, and otherwise leaves
        /// ValidateMessage unchanged.
        /// </summary>
        private bool CheckValidPassword()
        {
            if (!string.IsNullOrEmpty(Password)
                && Password.Length > 7
                && !string.IsNullOrEmpty(ConfirmPassword)
                && ConfirmPassword.Length > 7
                && this.Password == this.ConfirmPassword
                )
            {
                this.ValidateMessage = SSOStatus.Undefined;
                return true;
            }
            return false;
        }

        #endregion Validation
    }
}
