/*
 * Keeps the bar's nickname, profile-editable flag and network status in step with the
 * "UserProfile" and "UserConfig" entries of DataRepository.Default and with
 * MainStorage.Instance.CurrentUser. The constructor subscribes to repository changes and to system
 * network-availability changes, then runs both refresh paths once. Each handler queues its work on
 * the UI thread. The GoOffline menu entry shows a dialog whose Closed event feeds
 * SetManualOfflineMode, which saves the config, switches the session off or back on through
 * GoOnlineAsync, and then recomputes the status.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.Settings;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Storage;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.WPF.Library.MVVM.Threading;

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// The bar over the pages: the user's nickname, the network state and the user menu (ApplicationControlType).
    /// The state is offline when the user went offline by hand (UserConfig.ManualOfflineMode), when there is no
    /// network, or when the user was signed in without reaching the sign-in server; its changes go out as
    /// NetworkChangedNotifyMessage, and whether the profile can be edited as CanEditProfileNotifyMessage.
    /// </summary>
    public class VMApplicationBar : BaseViewModel
    {
        private readonly IAccountService _accountService;

        public VMApplicationBar(IAccountService accountService)
        {
            _accountService = accountService;

            // Neither event is raised on a known thread, so both handlers below queue their work
            // through DispatcherHelper onto the UI thread.
            DataRepository.Default.ValueChanged += DataRepository_ValueChanged;
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;

            // The entry may be absent or not a UserProfile. The as-cast then gives null, which
            // leaves Nickname null and HasDownloadUserProfileInfo false.
            RefreshUserProfile(DataRepository.Default["UserProfile"] as UserProfile);
            RefreshNetworkStatus();
        }

        #region NetworkStatus

        public const string NetworkStatusPropertyName = "NetworkStatus";

        /// <summary>
        /// Starting at Offline means that if the first RefreshNetworkStatus also yields Offline,
        /// the setter sees no change and no NetworkChangedNotifyMessage goes out at construction.
        /// </summary>
        private NetworkStatus _networkStatus = NetworkStatus.Offline;

        public NetworkStatus NetworkStatus
        {
            get { return _networkStatus; }
            private set
            {
                if (_networkStatus != value)
                {
                    _networkStatus = value;
                    RaisePropertyChanged(NetworkStatusPropertyName);

                    // Receivers get the manual-offline flag alongside the status, so they can tell
                    // an Offline the user chose from one caused by the network or the sign-in.
                    MessengerInstance.Send(new NotificationMessage<NetworkChangedNotifyMessage>(
                        new NetworkChangedNotifyMessage(value, IsManualOfflineMode)));
                }
            }
        }

        #endregion

        #region Nickname

        public const string NicknamePropertyName = "Nickname";

        private string _nickname;

        public string Nickname
        {
            get { return _nickname; }
            set
            {
                if (_nickname != value)
                {
                    _nickname = value;
                    RaisePropertyChanged(NicknamePropertyName);
                }
            }
        }

        #endregion

        #region HasDownloadUserProfileInfo

        public const string HasDownloadUserProfileInfoPropertyName = "HasDownloadUserProfileInfo";

        private bool _hasDownloadUserProfileInfo;

        /// <summary>
        /// The user's profile came from the sign-in server (not only from the local copy), so it can be edited.
        /// </summary>
        public bool HasDownloadUserProfileInfo
        {
            get { return _hasDownloadUserProfileInfo; }
            private set
            {
                if (_hasDownloadUserProfileInfo != value)
                {
                    _hasDownloadUserProfileInfo = value;
                    RaisePropertyChanged(HasDownloadUserProfileInfoPropertyName);

                    // CanEdit reads NetworkStatus as it stands at this moment; this message is
                    // sent only when HasDownloadUserProfileInfo itself changes.
                    MessengerInstance.Send(new NotificationMessage<CanEditProfileNotifyMessage>(
                        new CanEditProfileNotifyMessage { CanEdit = value && NetworkStatus != NetworkStatus.Offline }));
                }
            }
        }

        #endregion

        #region ApplicationControlCommand

        private RelayCommand<ApplicationControlType> _applicationControlCommand;

        /// <summary>
        /// The user menu.
        /// </summary>
        public ICommand ApplicationControlCommand
        {
            get
            {
                return _applicationControlCommand ??
                       (_applicationControlCommand = new RelayCommand<ApplicationControlType>(ApplicationControl));
            }
        }

        private void ApplicationControl(ApplicationControlType type)
        {
            switch (type)
            {
                case ApplicationControlType.EditProfile:
                    // The settings navigation is set to the profile page before the main
                    // navigation shows Settings, so Settings opens on that page.
                    ViewModelLocator.SettingsNavigationVM.GetNewPage(SettingNavigationType.Profile);
                    ViewModelLocator.MainNavigationVM.NavigateTo(MainNavigationType.Settings);
                    break;
                case ApplicationControlType.Minimize:
                    AppCommands.Minimize.Execute(null, Application.Current.MainWindow);
                    break;
                case ApplicationControlType.ChangePassword:
                    ViewModelLocator.MainWindowVM.ShowModalWindow(ViewModelLocator.ChangePasswordVM, true, null);
                    break;
                case ApplicationControlType.Logout:
                    // Open modal windows are closed, running their onClosed callbacks, before the
                    // session is ended.
                    ViewModelLocator.MainWindowVM.ClearModalWindow();
                    _accountService.Logout();
                    break;
                case ApplicationControlType.ExitApp:
                    AppCommands.Close.Execute(null, Application.Current.MainWindow);
                    break;
                case ApplicationControlType.GoOffline:
                    VMGoOfflineModel goOfflineVM = ViewModelLocator.GoOfflineModelVM;
                    // The dialog proposes the opposite of the saved flag: with ManualOfflineMode
                    // false it asks to go offline (GoOfflineMode true), and with it true it asks
                    // to go online.
                    goOfflineVM.GoOfflineMode = !IsManualOfflineMode;
                    // Closed passes the proposed mode on confirm and the current one on cancel.
                    // SetManualOfflineMode returns at once when the mode equals the saved flag, so
                    // a cancel changes nothing.
                    goOfflineVM.Closed += (s, e) => SetManualOfflineMode(e.GoOfflineMode);
                    ViewModelLocator.MainWindowVM.ShowModalWindow(goOfflineVM, true, null);
                    break;
            }
        }

        #endregion

        private static bool IsManualOfflineMode
        {
            get
            {
                var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
                return userConfig != null && userConfig.ManualOfflineMode;
            }
        }

        private static bool IsUserOnline
        {
            get
            {
                IxtelinUser user = MainStorage.Instance.CurrentUser;
                return user != null && !user.OfflineMode;
            }
        }

        private void RefreshNetworkStatus()
        {
            // All three must hold for Online. For example, no manual flag and a working network
            // still give Offline while the current user is in OfflineMode.
            bool isOnline = !IsManualOfflineMode && NetworkInterface.GetIsNetworkAvailable() && IsUserOnline;
            NetworkStatus = isOnline ? NetworkStatus.Online : NetworkStatus.Offline;
        }

        private void RefreshUserProfile(UserProfile userProfile)
        {
            if (userProfile != null)
            {
                // An empty or null Nickname falls back to LoginID; a null profile leaves the
                // previous Nickname in place.
                Nickname = string.IsNullOrEmpty(userProfile.Nickname) ? userProfile.LoginID : userProfile.Nickname;
            }
            // The profile counts as downloaded only while the current user is online, so a profile
            // read while the user is in OfflineMode stays non-editable.
            HasDownloadUserProfileInfo = userProfile != null && IsUserOnline;
        }

        /// <summary>
        /// Returns early when there is no config or the flag already matches, so a cancelled dialog
        /// does nothing. The status is recomputed last so it sees both the saved flag and the
        /// user's new OfflineMode.
        /// </summary>
        private async void SetManualOfflineMode(bool isManualOfflineMode)
        {
            var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            if (userConfig == null || userConfig.ManualOfflineMode == isManualOfflineMode)
            {
                return;
            }

            userConfig.ManualOfflineMode = isManualOfflineMode;
            await ConfigService.SaveUserConfigAsync(userConfig);

            if (isManualOfflineMode)
            {
                _accountService.GoOffline();
            }
            else
            {
                await GoOnlineAsync();
            }
            RefreshNetworkStatus();
        }

        /// <summary>
        /// Signs the user in to the server again when the log-in was made offline, and downloads the profile
        /// if only the local copy was read.
        /// </summary>
        private async Task GoOnlineAsync()
        {
            IxtelinUser user = MainStorage.Instance.CurrentUser;
            // Without a user or a network there is nothing to reconnect, and the method returns
            // without logging.
            if (user == null || !NetworkInterface.GetIsNetworkAvailable())
            {
                return;
            }

            try
            {
                // Only a user in OfflineMode is switched. The blocking SwitchToOnlineMode runs on
                // a pool thread, and any result other than Successful stops before the profile
                // fetch.
                if (user.OfflineMode && await Task.Run(() => MainStorage.Instance.SwitchToOnlineMode()) != LoginStatus.Successful)
                {
                    return;
                }

                // The profile is fetched only if the held one did not come from the server; a null
                // reply leaves the repository unchanged.
                if (!HasDownloadUserProfileInfo)
                {
                    UserProfile userProfile = await _accountService.GetUserInfoAsync();
                    if (userProfile != null)
                    {
                        DataRepository.Default["UserProfile"] = userProfile;
                    }
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMApplicationBar] going online failed.\r\n{0}", ex), null, true);
            }
        }

        private void DataRepository_ValueChanged(object sender, DataRepositoryValueChangedEventArgs e)
        {
            if (e.Key == "UserProfile")
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => RefreshUserProfile(e.Value as UserProfile));
            }
            else if (e.Key == "UserConfig")
            {
                DispatcherHelper.CheckBeginInvokeOnUI(RefreshNetworkStatus);
            }
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(async () =>
            {
                // When the network returns and the user has not chosen offline, reconnecting runs
                // first so IsUserOnline may be true by the recompute. When the network goes away,
                // only the recompute runs, giving Offline.
                if (e.IsAvailable && !IsManualOfflineMode)
                {
                    await GoOnlineAsync();
                }
                RefreshNetworkStatus();
            });
        }
    }
}
