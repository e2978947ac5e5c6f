/*
 * Drives the change-password dialog: the old, new and confirm fields each re-run validation when
 * set, and that validation both decides whether the update button is enabled and puts an SSOStatus
 * into ValidateMessage for display. SaveNewPassword disables both buttons, stops early with an
 * Offline status when the app bar reports no network, and otherwise sends the change to
 * IAccountService. After a successful change it signs in again with the new password if auto
 * sign-in is configured, then closes the modal window. The cancel command closes the window
 * without any checks.
 */
using System;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.Commons;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.SSO;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.Settings
{
    public class VMChangePassword : BaseViewModel
    {
        /// <summary>
        /// Injected through the constructor and used both to change the password and to sign in
        /// again afterwards.
        /// </summary>
        private readonly IAccountService _accountSerivce;

        /// <summary>
        /// The <see cref="OldPassword" /> property's name.
        /// </summary>
        public const string OldPasswordPropertyName = "OldPassword";

        private string _oldPassword;

        /// <summary>
        /// The <see cref="NewPassword" /> property's name.
        /// </summary>
        public const string NewPasswordPropertyName = "NewPassword";

        private string _newPassword;

        /// <summary>
        /// The <see cref="ConfirmPassword" /> property's name.
        /// </summary>
        public const string ConfirmPasswordPropertyName = "ConfirmPassword";

        private string _confirmPassword;

        /// <summary>
        /// The <see cref="ValidateMessage" /> property's name.
        /// </summary>
        public const string ValidateMessagePropertyName = "ValidateMessage";

        /// <summary>
        /// Holds the latest validation or service result; Undefined means no problem is shown.
        /// </summary>
        private SSOStatus _validateMessage = SSOStatus.Undefined;

        /// <summary>
        /// The <see cref="EnableCancelButton" /> property's name.
        /// </summary>
        public const string EnableCancelButtonPropertyName = "EnableCancelButton";

        private bool _enableCancelButton = true;

        /// <summary>
        /// The <see cref="EnableUpdateButton" /> property's name.
        /// </summary>
        public const string EnableUpdateButtonPropertyName = "EnableUpdateButton";

        /// <summary>
        /// Starts false so the update button stays disabled until all three fields pass
        /// SetEnableUpdateButton.
        /// </summary>
        private bool _enableUpdateButton = false;

        public VMChangePassword(IAccountService accountService)
        {
            _accountSerivce = accountService;
        }

        /// <summary>
        /// Sets and gets the OldPassword property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string OldPassword
        {
            get
            {
                return this._oldPassword;
            }

            set
            {
                if (_oldPassword != value)
                {
                    _oldPassword = value;
                    RaisePropertyChanged(OldPasswordPropertyName);
                    // Each password setter re-runs validation, so typing in any field can enable
                    // or disable the update button and change ValidateMessage.
                    SetEnableUpdateButton();
                }
            }
        }

        /// <summary>
        /// Sets and gets the NewPassword property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string NewPassword
        {
            get
            {
                return this._newPassword;
            }

            set
            {
                if (_newPassword != value)
                {
                    _newPassword = value;
                    RaisePropertyChanged(NewPasswordPropertyName);
                    SetEnableUpdateButton();
                }
            }
        }

        /// <summary>
        /// Sets and gets the ConfirmPassword property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string ConfirmPassword
        {
            get
            {
                return this._confirmPassword;
            }

            set
            {
                if (_confirmPassword != value)
                {
                    _confirmPassword = value;
                    RaisePropertyChanged(ConfirmPasswordPropertyName);
                    SetEnableUpdateButton();
                }
            }
        }

        /// <summary>
        /// Sets and gets the ValidateMessage property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public SSOStatus ValidateMessage
        {
            get
            {
                return _validateMessage;
            }

            set
            {
                if (_validateMessage != value)
                {
                    _validateMessage = value;
                    RaisePropertyChanged(ValidateMessagePropertyName);
                }
            }
        }

        /// <summary>
        /// Sets and gets the EnableCancelButton property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool EnableCancelButton
        {
            get
            {
                return _enableCancelButton;
            }

            set
            {
                if (_enableCancelButton != value)
                {
                    _enableCancelButton = value;
                    RaisePropertyChanged(EnableCancelButtonPropertyName);
                }
            }
        }

        /// <summary>
        /// Sets and gets the EnableUpdateButton property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool EnableUpdateButton
        {
            get
            {
                return _enableUpdateButton;
            }

            set
            {
                if (_enableUpdateButton != value)
                {
                    _enableUpdateButton = value;
                    RaisePropertyChanged(EnableUpdateButtonPropertyName);
                }
            }
        }

        private RelayCommand _cancelChangedCommand;

        public ICommand CancelChangeCommand
        {
            get
            {
                return _cancelChangedCommand
                    ?? (_cancelChangedCommand = new RelayCommand(
                                          () =>
                                          {
                                              // Closes the dialog without clearing the fields;
                                              // EnableCancelButton is a separate bound flag that
                                              // SaveNewPassword turns off while a request runs.
                                              ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                                          }));
            }
        }

        private RelayCommand _saveNewPasswordCommand;

        public ICommand SaveNewPasswordCommand
        {

            get
            {
                return _saveNewPasswordCommand
                    ?? (_saveNewPasswordCommand = new RelayCommand(
                                          () =>
                                          {
                                              SaveNewPassword();
                                          })
                                          );
            }
        }

        /// <summary>
        /// Both buttons are disabled while the request runs and enabled again at the end, on
        /// success and on failure alike, and also on the offline path.
        /// </summary>
        private async void SaveNewPassword()
        {
            EnableCancelButton = false;
            EnableUpdateButton = false;

            // Expects an AppBarVM entry in DataRepository; only its NetworkStatus decides whether
            // the request is sent.
            VMApplicationBar vmAppBar = DataRepository.Default["AppBarVM"] as VMApplicationBar;
            if (vmAppBar.NetworkStatus == NetworkStatus.Offline)
            {
                ValidateMessage = SSOStatus.Offline;
                EnableCancelButton = true;
                EnableUpdateButton = true;
                return;
            }

            // The service's status replaces any validation message, so a failure such as a wrong
            // old password is shown in the same place.
            ValidateMessage = await _accountSerivce.ChangePasswordAsync(OldPassword, NewPassword);
            AppConfig appConfig = DataRepository.Default["AppConfig"] as AppConfig;
            // After a successful change with AutoSignIn on, logs in again with the configured
            // account and the new password, before the window closes.
            if (ValidateMessage == SSOStatus.Succeed && appConfig.AutoSignIn)
            {
                await _accountSerivce.LoginAsync(appConfig.UserAccount, NewPassword, true);
            }

            if (ValidateMessage == SSOStatus.Succeed)
            {
                ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            }

            EnableCancelButton = true;
            EnableUpdateButton = true;
        }
        private bool ValidatePassword()
        {
            // Only checks length: both new and confirm must be at least 8 characters; for example
            // "abc" gives InvalidPassword, while "abcdefgh" passes and clears the message to
            // Undefined.
            if (string.IsNullOrEmpty(NewPassword) || NewPassword.Length < 8 ||
                string.IsNullOrEmpty(ConfirmPassword) || ConfirmPassword.Length < 8)
            {
                ValidateMessage = SSOStatus.InvalidPassword;
                return false;
            }
            ValidateMessage = SSOStatus.Undefined;
            return true;
        }

        private bool ValidateConfirmPassword()
        {
            // Uses case-sensitive ordinal comparison; callers have already ruled out a null or
            // empty ConfirmPassword, so the call cannot throw on null here.
            if (ConfirmPassword.Equals(NewPassword))
            {
                ValidateMessage = SSOStatus.Undefined;
                return true;
            }
            ValidateMessage = SSOStatus.PasswordNotMath;
            return false;
        }

        private void SetEnableCancelButton()
        {
            // Uses the same conditions as SetEnableUpdateButton, but writes the result to
            // EnableCancelButton.
            if (string.IsNullOrEmpty(OldPassword) || string.IsNullOrEmpty(NewPassword) ||
                string.IsNullOrEmpty(ConfirmPassword) || !ValidatePassword() || !ValidateConfirmPassword())
            {
                EnableCancelButton = false;
                return;
            }
            EnableCancelButton = true;
        }

        private void SetEnableUpdateButton()
        {
            // The conditions short-circuit, so the length check runs before the match check: for
            // example, new "abcdefgh" with confirm "abcdefgX" passes the length check and sets
            // PasswordNotMath, while an empty old password skips both validators and leaves
            // ValidateMessage unchanged.
            if (string.IsNullOrEmpty(OldPassword) || string.IsNullOrEmpty(NewPassword) ||
                string.IsNullOrEmpty(ConfirmPassword) || !ValidatePassword() || !ValidateConfirmPassword())
            {
                EnableUpdateButton = false;
                return;
            }
            EnableUpdateButton = true;
        }
    }
}
