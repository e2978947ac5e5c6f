/*
 * Backs the account settings page, showing whether the current user is connected to Facebook and
 * YouTube and which cloud service, Dropbox, GoogleDrive or OneDrive, holds game saves. Social
 * connections are read from fresh clients in the constructor and turned into button titles and
 * account names by InitVMAccountsInterface, which each login command calls again after connecting
 * or disconnecting. Cloud-save state is not stored here: IsGameSaveCloudLogin and
 * GameSaveCloudType read the shared VMSaveGames from DataRepository on every get. Messages from
 * VMSaveGames and RefreshGameSaveCloudState tell bindings to read those two properties again. A
 * private switching flag disables all three cloud commands while a link or unlink is awaited.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ixtelin.CloudDrive.Dropbox;
using Ixtelin.GameStore;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.Commons;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.ViewModel.Community;
using Ixtelin.Evnelia.ViewModel.SSO;
using Ixtelin.Evnelia.ViewModel.Utilities;
using Ixtelin.SNS;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.ViewModel.Settings
{
    public class VMAccounts : BaseViewModel
    {
        /// <summary>
        /// Created on the first Facebook command with the application key, secret and callback; the
        /// constructor uses its own short-lived client only to read the login state, so this field
        /// stays null until then.
        /// </summary>
        private FacebookClient _facebookClient;
        private YoutubeClient _youtubeClient;
        /// <summary>
        /// Shown on a provider's button while that provider is not connected; DisconnectedTitle is
        /// shown while it is connected (see InitVMAccountsInterface).
        /// </summary>
        private readonly string ConnectedTitle = UtilityHelper.GetStringResources("Accounts_Connect");
        private readonly string DisconnectedTitle = UtilityHelper.GetStringResources("Accounts_Disconnect");
        private DropboxClient _dropboxClient;
        /// <summary>
        /// Cache filled by GetSaveGamesViewModel once DataRepository returns a VMSaveGames.
        /// </summary>
        private VMSaveGames _vmSaveGames;

        public VMAccounts()
        {
            // Both temporary clients are built without keys because they are only asked whether
            // the current user account already has a session.
            FacebookClient client = new FacebookClient();
            FacebookConnect = client.IsLogin(ConstantResource.CurrentUserAccount);

            YoutubeClient youtubeClient = new YoutubeClient();
            YoutubeConnect = youtubeClient.IsLogin(ConstantResource.CurrentUserAccount);

            // Must come after both connect flags are set, because the titles and account names are
            // derived from them.
            InitVMAccountsInterface();

            // Only messages sent with the VMSaveGames token reach OnGameSavePropertyChanged, which
            // keeps the computed cloud properties in step with the save-games view model.
            Messenger.Default.Register<PropertyChangedMessage<object>>(this, VMSaveGames.PropertyChangedMessageToken, OnGameSavePropertyChanged);
        }

        #region ResetCloudContentMessageToken

        /// <summary>
        /// Messenger token for the confirmation DialogMessage sent by GameSaveCloudSwitchLogin
        /// before an unlink; the receiver must call the message's callback with the button pressed
        /// for the unlink to run.
        /// </summary>
        public static readonly string UnlinkGameSaveCloudDialogMessageToken = "UnlinkGameSaveCloudDialogMessageToken";
        #endregion

        #region Facebook

        /// <summary>
        /// The <see cref="FacebookConnect" /> property's name.
        /// </summary>
        public const string FacebookConnectPropertyName = "FacebookConnect";

        private bool _FacebookConnect = false;

        /// <summary>
        /// Sets and gets the FacebookConnect property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool FacebookConnect
        {
            get
            {
                return _FacebookConnect;
            }

            set
            {
                if (_FacebookConnect != value)
                {
                    _FacebookConnect = value;
                    RaisePropertyChanged(FacebookConnectPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="FacebookConntectTitle" /> property's name.
        /// </summary>
        public const string FacebookConntectTitlePropertyName = "FacebookConntectTitle";

        private string _facebookConntectTitle = string.Empty;

        /// <summary>
        /// Sets and gets the FacebookConntectTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string FacebookConntectTitle
        {
            get
            {
                return _facebookConntectTitle;
            }

            set
            {
                if (_facebookConntectTitle != value)
                {
                    _facebookConntectTitle = value;
                    RaisePropertyChanged(FacebookConntectTitlePropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="FacebookAccount" /> property's name.
        /// </summary>
        public const string FacebookAccountPropertyName = "FacebookAccount";

        private string _facebookAccount;

        /// <summary>
        /// Sets and gets the FacebookAccount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string FacebookAccount
        {
            get
            {
                return _facebookAccount;
            }

            set
            {
                if (_facebookAccount != value)
                {
                    _facebookAccount = value;
                    RaisePropertyChanged(FacebookAccountPropertyName);
                }
            }
        }

        private RelayCommand _FacebookLoginCommand;

        public ICommand FacebookLoginCommand
        {
            get
            {
                // Built on first access, so RaiseFacebookLoginCommandCanExecute has nothing to
                // refresh until a binding has read this property.
                return _FacebookLoginCommand
                    ?? (_FacebookLoginCommand = new RelayCommand(() =>
                                          {
                                              FacebookLloginCore();
                                          },
                                          CanFacebookLogin));
            }
        }

        /// <summary>
        /// Toggles the Facebook connection: when connected it clears the session and cancels
        /// background Facebook sharing, otherwise it starts authentication; either way it then
        /// re-reads the login state and refreshes the titles.
        /// </summary>
        private void FacebookLloginCore()
        {
            // Blocks the action, with a tip dialog, when the user chose manual offline mode; the
            // command's CanExecute separately checks the app bar's network status.
            if (!CheckNetworkConnected())
                return;

            if (_facebookClient == null)
            {
                _facebookClient = new FacebookClient(ConstantResource.CurrentUserAccount, ConstantResource.FacebookApplicationKey, ConstantResource.FacebookApplicationSecret, ConstantResource.FacebookCallback);
            }

            // The branch follows the flag set by the last check, not a new query, so the flag must
            // match the real session for the right action to run.
            if (FacebookConnect)
            {
                SNSClient.ClearFacebookSession();
                // Background shares still queued for Facebook are cancelled so they do not run
                // after the session is cleared; when no share indicator view model is registered,
                // this step is skipped.
                VMShareIndicatorGroup shareVM = DataRepository.Default["ShareIndicatorGroupVM"] as VMShareIndicatorGroup;
                if (shareVM != null)
                    shareVM.CancelBackgroundSharingAction(Model.Community.CancelBackgrounShareType.Cancel_Facebook);
            }
            else
            {
                _facebookClient.AuthenticationUriAsync(result =>
                {
                });
            }

            // The state is read right after authentication is started, without waiting for its
            // callback, and InitVMAccountsInterface then sets the title and account from it.
            FacebookConnect = _facebookClient.IsLogin(ConstantResource.CurrentUserAccount);
            InitVMAccountsInterface();
        }

        private bool CanFacebookLogin()
        {
            // When the app bar view model is not registered, IsOffLine returns false and the
            // command stays enabled.
            return !IsOffLine();
        }

        public void RaiseFacebookLoginCommandCanExecute()
        {
            if (_FacebookLoginCommand != null)
            {
                _FacebookLoginCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region Youtube

        /// <summary>
        /// The <see cref="YoutubeConnect" /> property's name.
        /// </summary>
        public const string YoutubeConnectPropertyName = "YoutubeConnect";

        private bool _YoutubeConnect = false;

        /// <summary>
        /// Sets and gets the YoutubeConnect property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool YoutubeConnect
        {
            get
            {
                return _YoutubeConnect;
            }

            set
            {
                if (_YoutubeConnect != value)
                {
                    _YoutubeConnect = value;
                    RaisePropertyChanged(YoutubeConnectPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="YouTubeConntectTitle" /> property's name.
        /// </summary>
        public const string YouTubeConntectTitlePropertyName = "YouTubeConntectTitle";

        private string _youTubeConntectTitle = string.Empty;

        /// <summary>
        /// Sets and gets the YouTubeConntectTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string YouTubeConntectTitle
        {
            get
            {
                return _youTubeConntectTitle;
            }

            set
            {
                if (_youTubeConntectTitle != value)
                {
                    _youTubeConntectTitle = value;
                    RaisePropertyChanged(YouTubeConntectTitlePropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="YoutubeAccount" /> property's name.
        /// </summary>
        public const string YoutubeAccountPropertyName = "YoutubeAccount";

        private string _youtubeAccount;

        /// <summary>
        /// Sets and gets the YoutubeAccount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string YoutubeAccount
        {
            get
            {
                return _youtubeAccount;
            }

            set
            {
                if (_youtubeAccount != value)
                {
                    _youtubeAccount = value;
                    RaisePropertyChanged(YoutubeAccountPropertyName);
                }
            }
        }

        private RelayCommand _YoutubeLoginCommand;

        public ICommand YoutubeLoginCommand
        {
            get
            {
                return _YoutubeLoginCommand
                    ?? (_YoutubeLoginCommand = new RelayCommand(() =>
                                          {
                                              YoutubeLloginCore();
                                          },
                                          CanYoutubeLogin));
            }
        }

        /// <summary>
        /// Same flow as the Facebook command, using the YouTube keys, session and sharing cancel
        /// type.
        /// </summary>
        private void YoutubeLloginCore()
        {
            if (!CheckNetworkConnected())
                return;

            if (_youtubeClient == null)
            {
                _youtubeClient = new YoutubeClient(ConstantResource.CurrentUserAccount, ConstantResource.YoutubeCustomKey, ConstantResource.YoutubeCustomSecret, ConstantResource.YoutubeDevelopKey, ConstantResource.YoutubeCallback);
            }

            if (YoutubeConnect)
            {

                SNSClient.ClearYoutubeSession();


                VMShareIndicatorGroup shareVM = DataRepository.Default["ShareIndicatorGroupVM"] as VMShareIndicatorGroup;
                if (shareVM != null)
                    shareVM.CancelBackgroundSharingAction(Model.Community.CancelBackgrounShareType.Cancel_Youtube);
            }
            else
            {
                _youtubeClient.AuthenticationUriAsync(result =>
                {
                });
            }

            YoutubeConnect = _youtubeClient.IsLogin(ConstantResource.CurrentUserAccount);
            InitVMAccountsInterface();

        }

        private bool CanYoutubeLogin()
        {
            return !IsOffLine();
        }

        public void RaiseYoutubeLoginCanExecute()
        {
            if (_YoutubeLoginCommand != null)
            {
                _YoutubeLoginCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region GameSaveCloud Operate

        public static readonly string IsGameSaveCloudLoginPropertyName = "IsGameSaveCloudLogin";
        public bool IsGameSaveCloudLogin
        {
            get
            {
                // Computed on each get with no backing field, so bindings only refresh when
                // RefreshGameSaveCloudState raises this name.
                VMSaveGames vmSaveGames = GetSaveGamesViewModel();
                if (vmSaveGames == null)
                {
                    return false;
                }
                // A NotInit cloud type counts as not logged in even if VMSaveGames reports a link.
                if (vmSaveGames.GameSaveCloudType == GameSaveCloudKind.NotInit)
                {
                    return false;
                }
                else
                {
                    return vmSaveGames.IsGameSaveCloudLinked;
                }
            }
        }

        public static readonly string GameSaveCloudTypePropertyName = "GameSaveCloudType";        
        public GameSaveCloudKind GameSaveCloudType
        {
            get
            {
                VMSaveGames vmSaveGames = GetSaveGamesViewModel();
                if (vmSaveGames == null)
                {
                    // Falls back to NotInit when the save-games view model is not yet registered,
                    // which also makes IsGameSaveCloudLogin false.
                    return GameSaveCloudKind.NotInit;
                }
                return vmSaveGames.GameSaveCloudType;
            }
        }

        // Dropbox

        private RelayCommand _dropboxSwitchLoginCommand;
        public ICommand DropboxSwitchLoginCommand
        {
            get
            {
                if (_dropboxSwitchLoginCommand == null)
                {
                    _dropboxSwitchLoginCommand = new RelayCommand(DropboxSwitchLogin, CanDropboxSwitchLogin);
                }
                return _dropboxSwitchLoginCommand;
            }
        }

        /// <summary>
        /// The two negated terms differ only in isLogin, so together they allow the command only
        /// when the cloud type is NotInit or Dropbox; for example, with GoogleDrive in use, linked
        /// or not, the Dropbox button is disabled.
        /// </summary>
        public bool CanDropboxSwitchLogin()
        {
            VMSaveGames vmSaveGames = GetSaveGamesViewModel();
            bool isLogin = this.IsGameSaveCloudLogin;
            GameSaveCloudKind cloudType = this.GameSaveCloudType;
            // Checked after the properties are read so that no command starts a second link or
            // unlink while one is awaited.
            if (_isGameSaveLoginSwitching)
                return false;

            if (!(isLogin && cloudType != GameSaveCloudKind.NotInit && cloudType != GameSaveCloudKind.Dropbox)
                && !(!isLogin && cloudType != GameSaveCloudKind.NotInit && cloudType != GameSaveCloudKind.Dropbox))
            {
                // Also needs the save-games view model to be present and not busy, and the app bar
                // not to report Offline.
                if (vmSaveGames != null && !vmSaveGames.IsBusy)
                {
                    return !IsOffLine();
                }
            }
            return false;
        }        

        public void DropboxSwitchLogin()
        {
            GameSaveCloudSwitchLogin(GameSaveCloudKind.Dropbox);
        }

        /// <summary>
        /// Set by GameSaveCloudSwitchLogin around each awaited link or unlink; all three CanExecute
        /// methods return false while it is true.
        /// </summary>
        private bool _isGameSaveLoginSwitching = false;

        // GoogleDrive
        private RelayCommand _googleDriveSwitchLoginCommand;
        public ICommand GoogleDriveSwitchLoginCommand
        {
            get
            {
                if (_googleDriveSwitchLoginCommand == null)
                {
                    _googleDriveSwitchLoginCommand = new RelayCommand(GoogleDriveSwtichLogin, CanGoogleDriveSwitchLogin);
                }
                return _googleDriveSwitchLoginCommand;
            }
        }

        /// <summary>
        /// Same rule as CanDropboxSwitchLogin, allowing the command only when the cloud type is
        /// NotInit or GoogleDrive.
        /// </summary>
        public bool CanGoogleDriveSwitchLogin()
        {
            VMSaveGames vmSaveGames = GetSaveGamesViewModel();
            bool isLogin = this.IsGameSaveCloudLogin;
            GameSaveCloudKind cloudType = this.GameSaveCloudType;
            if (_isGameSaveLoginSwitching)
                return false;

            if (!(isLogin && cloudType != GameSaveCloudKind.NotInit && cloudType != GameSaveCloudKind.GoogleDrive)
                && !(!isLogin && cloudType != GameSaveCloudKind.NotInit && cloudType != GameSaveCloudKind.GoogleDrive))
            {
                if (vmSaveGames != null && !vmSaveGames.IsBusy)
                {
                    return !IsOffLine();
                }
            }
            return false;
        }       

        public void GoogleDriveSwtichLogin()
        {
            GameSaveCloudSwitchLogin(GameSaveCloudKind.GoogleDrive);
        }

        // OneDrive

        private RelayCommand _oneDriveSwitchLoginCommand;
        public ICommand OneDriveSwitchLoginCommand
        {
            get
            {
                if (_oneDriveSwitchLoginCommand == null)
                {
                    _oneDriveSwitchLoginCommand = new RelayCommand(OneDriveSwtichLogin, CanOneDriveSwitchLogin);
                }
                return _oneDriveSwitchLoginCommand;
            }
        }

        /// <summary>
        /// Same rule as CanDropboxSwitchLogin, allowing the command only when the cloud type is
        /// NotInit or OneDrive.
        /// </summary>
        public bool CanOneDriveSwitchLogin()
        {
            VMSaveGames vmSaveGames = GetSaveGamesViewModel();
            bool isLogin = this.IsGameSaveCloudLogin;
            GameSaveCloudKind cloudType = this.GameSaveCloudType;
            if (_isGameSaveLoginSwitching)
                return false;

            if (!(isLogin && cloudType != GameSaveCloudKind.NotInit && cloudType != GameSaveCloudKind.OneDrive)
                && !(!isLogin && cloudType != GameSaveCloudKind.NotInit && cloudType != GameSaveCloudKind.OneDrive))
            {
                if (vmSaveGames != null && !vmSaveGames.IsBusy)
                {
                    return !IsOffLine();
                }
            }
            return false;
        }        

        public void OneDriveSwtichLogin()
        {
            GameSaveCloudSwitchLogin(GameSaveCloudKind.OneDrive);
        }

        /// <summary>
        /// Acts as a toggle for one provider: when not linked it links cloudType, when linked to
        /// that same provider it asks for confirmation before unlinking, and when linked to another
        /// provider it does nothing.
        /// </summary>
        public async void GameSaveCloudSwitchLogin(GameSaveCloudKind cloudType)
        {
            if (IsGameSaveCloudLogin)
            {
                if (GameSaveCloudType != cloudType)
                {
                    // IsGameSaveCloudLogin already returns false for NotInit, so this link runs
                    // only if the type reads differently between the two property reads.
                    if (GameSaveCloudType == GameSaveCloudKind.NotInit)
                    {
                        _isGameSaveLoginSwitching = true;
                        RaiseSaveGameLoginCommandCanExecuteChanged();

                        await GameSaveCloudLogin(cloudType);

                        _isGameSaveLoginSwitching = false;
                        RaiseSaveGameLoginCommandCanExecuteChanged();
                    }
                    return;
                }

                // The unlink runs later in the dialog callback and only for MessageBoxResult.OK;
                // any other result leaves the link as it is.
                DialogMessage dialogMsg = new DialogMessage(string.Empty, async dialogRes =>
                {
                    if (dialogRes == MessageBoxResult.OK)
                    {
                        _isGameSaveLoginSwitching = true;
                        RaiseSaveGameLoginCommandCanExecuteChanged();

                        await GameSaveCloudLogout();

                        _isGameSaveLoginSwitching = false;
                        RaiseSaveGameLoginCommandCanExecuteChanged();
                    }
                });
                // Nothing happens until a receiver registered for this token handles the dialog
                // message.
                Messenger.Default.Send(dialogMsg, UnlinkGameSaveCloudDialogMessageToken);
                return;
            }
            // The flag is set and the commands are re-queried before the await so that all three
            // buttons are disabled during the link, then enabled again after it.
            _isGameSaveLoginSwitching = true;
            RaiseSaveGameLoginCommandCanExecuteChanged();

            await GameSaveCloudLogin(cloudType);

            _isGameSaveLoginSwitching = false;
            RaiseSaveGameLoginCommandCanExecuteChanged();
        }

        public void RefreshGameSaveCloudState()
        {
            // Raises the names of the two computed properties so bindings read the current
            // VMSaveGames values again.
            this.RaisePropertyChanged(VMAccounts.GameSaveCloudTypePropertyName);
            this.RaisePropertyChanged(VMAccounts.IsGameSaveCloudLoginPropertyName);
        }

        /// <summary>
        /// Only commands already created by their getters are refreshed; ones not yet built read
        /// CanExecute when first bound.
        /// </summary>
        public void RaiseSaveGameLoginCommandCanExecuteChanged()
        {
            if (_dropboxSwitchLoginCommand != null)
            {
                _dropboxSwitchLoginCommand.RaiseCanExecuteChanged();
            }

            if (_googleDriveSwitchLoginCommand != null)
            {
                _googleDriveSwitchLoginCommand.RaiseCanExecuteChanged();
            }

            if (_oneDriveSwitchLoginCommand != null)
            {
                _oneDriveSwitchLoginCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Does nothing when the save-games view model is not registered; the button state is
        /// restored by the caller either way.
        /// </summary>
        private async Task GameSaveCloudLogin(GameSaveCloudKind cloudType)
        {
            VMSaveGames vmSaveGames = GetSaveGamesViewModel();
            if (vmSaveGames != null)
            {
                await vmSaveGames.LinkGameSaveCloudAsync(cloudType);
            }
        }

        private async Task GameSaveCloudLogout()
        {
            VMSaveGames vmSaveGames = GetSaveGamesViewModel();
            if (vmSaveGames != null)
            {
                await vmSaveGames.UnlinkGameSaveCloudAsync();
            }
        }

        private VMSaveGames GetSaveGamesViewModel()
        {
            // A null lookup is not cached, so the repository is asked again on the next call until
            // a VMSaveGames is found.
            return _vmSaveGames ?? (_vmSaveGames = DataRepository.Default["SaveGamesVM"] as VMSaveGames);
        }

        #endregion

        /// <summary>
        /// Connected providers get the disconnect title and show the current user account;
        /// disconnected ones get the connect title and an empty account name.
        /// </summary>
        public void InitVMAccountsInterface()
        {
            if (FacebookConnect)
            {
                this.FacebookConntectTitle = this.DisconnectedTitle;
                this.FacebookAccount = ConstantResource.CurrentUserAccount;
            }
            else
            {
                this.FacebookConntectTitle = this.ConnectedTitle;
                this.FacebookAccount = string.Empty;
            }

            if (YoutubeConnect)
            {
                this.YouTubeConntectTitle = this.DisconnectedTitle;
                this.YoutubeAccount = ConstantResource.CurrentUserAccount;

            }
            else
            {
                this.YouTubeConntectTitle = this.ConnectedTitle;
                this.YoutubeAccount = string.Empty;
            }
        }

        private bool CheckNetworkConnected()
        {
            // Expects a UserConfig entry in DataRepository; ManualOfflineMode is the user's own
            // offline choice, separate from the network status in IsOffLine.
            if ((DataRepository.Default["UserConfig"] as UserConfig).ManualOfflineMode)
            {
                ShowTipDialog("OfflineNetworkOperateTip");
                return false;
            }
            return true;
        }

        private bool IsOffLine()
        {
            // Reports offline only when the app bar view model exists and its status is Offline; a
            // missing app bar counts as online.
            VMApplicationBar vmAppBar = DataRepository.Default["AppBarVM"] as VMApplicationBar;
            if (vmAppBar == null)
            {
                return false;
            }
            return vmAppBar.NetworkStatus == NetworkStatus.Offline;
        }

        private void ShowTipDialog(string content)
        {
            // Uses the shared dialog view model; content is a resource key resolved to text, as is
            // the fixed caption key.
            VMDialogWindow vmDialog = ViewModelLocator.DialogWindowVM;
            vmDialog.Caption = UtilityHelper.GetStringResources("InformationTitle");
            vmDialog.Content = UtilityHelper.GetStringResources(content);
            vmDialog.Show();
        }

        private void OnGameSavePropertyChanged(PropertyChangedMessage<object> o)
        {
            // Only the link flag and cloud type affect this view model's state; other property
            // changes from VMSaveGames are ignored.
            if ("IsGameSaveCloudLinked" == o.PropertyName
                || o.PropertyName == "GameSaveCloudType")
            {
                RefreshGameSaveCloudState();
            }
        }
    }
}
