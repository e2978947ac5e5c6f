/*
 * Holds the editable log-in fields of one game client for a modal window. Initlize keeps a clone
 * of the client and loads Account, Password and IsAutoLogin into bindable properties, and the view
 * edits those properties rather than the client. SaveCommand writes the three values onto the
 * clone, hands it to the client manager service and then closes the modal window through the main
 * window view model. CancelCommand closes the window without writing anything. SaveCommand stays
 * disabled until Initlize has supplied a client.
 */
using System;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.ClientManager;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.ClientManager;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.Settings
{
    /// <summary>
    /// Sets up (ViewMode Setup) or edits (ViewMode Edit) the log-in that the client manager keeps for a game client:
    /// account, password and auto-login. Save stores them through ClientManagerService; an empty account or password
    /// removes the stored log-in.
    /// </summary>
    public class VMEditClient : BaseViewModel
    {
        /// <summary>
        /// Taken from ClientManagerService.Default at construction, so every instance updates
        /// through the same shared service.
        /// </summary>
        private readonly ClientManagerService _service;
        /// <summary>
        /// True while an update is awaited; SaveCommand's CanExecute reads it so a second click
        /// cannot start an overlapping save.
        /// </summary>
        private bool _isSaving;

        public VMEditClient()
        {
            _service = ClientManagerService.Default;
        }

        /// <summary>
        /// Edits a copy of the client; the service's client changes on Save.
        /// </summary>
        public void Initlize(Client client)
        {
            // The bound fields below are filled from the passed-in client, and only the clone is
            // ever written to, so Cancel leaves the caller's client untouched.
            Client = client.Clone();
            Account = client.Account;
            Password = client.Password;
            IsAutoLogin = client.IsAutoLogin;
        }

        #region Client

        public const string ClientPropertyName = "Client";

        private Client _client;

        public Client Client
        {
            get { return _client; }
            private set
            {
                if (_client != value)
                {
                    _client = value;
                    RaisePropertyChanged(ClientPropertyName);
                }
            }
        }

        #endregion

        #region ViewMode

        public const string ViewModePropertyName = "ViewMode";

        private VMEditClientViewModes _viewMode;

        public VMEditClientViewModes ViewMode
        {
            get { return _viewMode; }
            set
            {
                if (_viewMode != value)
                {
                    _viewMode = value;
                    RaisePropertyChanged(ViewModePropertyName);
                }
            }
        }

        #endregion

        #region Account

        public const string AccountPropertyName = "Account";

        private string _account;

        /// <summary>
        /// Bound to the account box; Save copies it to Client.Account as is, so an empty value
        /// reaches the service unchanged.
        /// </summary>
        public string Account
        {
            get { return _account; }
            set
            {
                if (_account != value)
                {
                    _account = value;
                    RaisePropertyChanged(AccountPropertyName);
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
                }
            }
        }

        #endregion

        #region IsAutoLogin

        public const string IsAutoLoginPropertyName = "IsAutoLogin";

        private bool _isAutoLogin;

        public bool IsAutoLogin
        {
            get { return _isAutoLogin; }
            set
            {
                if (_isAutoLogin != value)
                {
                    _isAutoLogin = value;
                    RaisePropertyChanged(IsAutoLoginPropertyName);
                }
            }
        }

        #endregion

        #region Commands

        private RelayCommand _saveCommand;

        public ICommand SaveCommand
        {
            // Built once on first read; CanExecute needs a client from Initlize and no save in
            // progress.
            get { return _saveCommand ?? (_saveCommand = new RelayCommand(Save, () => Client != null && !_isSaving)); }
        }

        private async void Save()
        {
            // Raising CanExecuteChanged right after setting the flag disables Save before the
            // first await, so the busy state shows at once.
            _isSaving = true;
            _saveCommand.RaiseCanExecuteChanged();

            // The edited values reach the cloned Client only here, just before it is sent.
            Client.Account = Account;
            Client.Password = Password;
            Client.IsAutoLogin = IsAutoLogin;
            try
            {
                await _service.UpdateClientAsync(Client, this.GetHashCode());
            }
            catch (Exception ex)
            {
                // A failed update is only logged, so the exception never leaves this async void
                // method.
                UtilityHelper.PrintLog(string.Format("[VMEditClient] saving the log-in of {0} failed.\r\n{1}", Client.ClientType, ex), null, true);
            }
            finally
            {
                // Reset in finally so the command is enabled again whether the update succeeded or
                // threw.
                _isSaving = false;
                _saveCommand.RaiseCanExecuteChanged();
            }
            // Close runs after the try block either way, so the window also closes when the save
            // failed and was only logged.
            Close();
        }

        private RelayCommand _cancelCommand;

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(Close)); }
        }

        private void Close()
        {
            // Both Save and Cancel end here; the main window view model closes the modal window
            // that shows this instance.
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }

        #endregion
    }
}
