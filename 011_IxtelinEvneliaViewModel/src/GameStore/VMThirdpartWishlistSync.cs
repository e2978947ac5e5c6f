/*
 * Holds the wishlist-related store settings and drives importing wishlists from other platforms.
 * User settings are loaded lazily into _settings, and each setter or privacy change writes the
 * whole settings object back, reloading or reverting when the save fails. ConnectCommand opens the
 * shared third-party login window, and its completion hands an account id to ImportAsync.
 * ImportAsync starts the import, reads its status, sets the success or no-permission flags and
 * refreshes the connected platforms. DisconnectCommand turns an import off and refreshes both the
 * connected set and the unavailable games. _isImporting gates both commands and blocks a second
 * import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Model.Settings;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// The user's store settings beside the wishlist (WishlistSettingView, WishListView): which other platforms the
    /// wishlist is imported from, the import itself (sign-in on the platform, then the store reads its wishlist),
    /// what could not be imported, the wishlist's privacy, price alerts and the newsletter.
    /// </summary>
    public class VMThirdpartWishlistSync : BaseViewModel
    {
        /// <summary>Import status: the wishlist was read; the platform did not let the store read it.</summary>
        public const int ImportStatusDone = 1;
        /// <summary>
        /// Compared with the import status code in ImportAsync; any other code sets neither flag.
        /// </summary>
        public const int ImportStatusNoPermission = 2;

        private readonly IGameStoreClientEx _client;
        /// <summary>
        /// Null until LoadGameStoreSettings succeeds. Meanwhile the setting getters read false and
        /// the setters load it first.
        /// </summary>
        private UserSettings _settings;
        private bool _isImporting;
        private bool _showRemainedTolink;
        private bool _isShowSuccess;
        private bool _hasNopermession;
        /// <summary>
        /// Starts empty, so HasUnavailableGames is false before any result is read.
        /// </summary>
        private List<KeyValuePair<string, string>> _unavailableGames = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// The platforms that the last successful status check reported as connected;
        /// DisconnectCommand is enabled only for these.
        /// </summary>
        private readonly HashSet<ThirdpartWishlistPlatforms> _connected = new HashSet<ThirdpartWishlistPlatforms>();
        private RelayCommand<ThirdpartWishlistPlatforms> _connectCommand;
        private RelayCommand<ThirdpartWishlistPlatforms> _disconnectCommand;

        public VMThirdpartWishlistSync(IGameStoreClientEx client)
        {
            _client = client;
            // Created once here and afterwards only cleared or appended to, so bindings keep the
            // same list instance.
            NoPermessoinWebUri = new List<string>();
        }

        public event EventHandler OnSyncStart;

        public event EventHandler OnSyncComplete;

        public bool IsImporting
        {
            get { return _isImporting; }
            private set
            {
                _isImporting = value;
                RaisePropertyChanged("IsImporting");
                // Both commands' CanExecute read _isImporting.
                RaiseCommandsCanExecuteChanged();
            }
        }

        public bool ShowRemainedTolink
        {
            get { return _showRemainedTolink; }
            set
            {
                _showRemainedTolink = value;
                RaisePropertyChanged("ShowRemainedTolink");
            }
        }

        public bool IsShowSuccess
        {
            get { return _isShowSuccess; }
            set
            {
                _isShowSuccess = value;
                RaisePropertyChanged("IsShowSuccess");
            }
        }

        public bool HasNopermession
        {
            get { return _hasNopermession; }
            set
            {
                _hasNopermession = value;
                RaisePropertyChanged("HasNopermession");
            }
        }

        /// <summary>The privacy settings pages of the platforms that did not let the store read the wishlist.</summary>
        public List<string> NoPermessoinWebUri { get; private set; }

        /// <summary>Games of the other platforms' wishlists that the store does not sell: title, platform.</summary>
        public List<KeyValuePair<string, string>> UnavailableGames
        {
            get { return _unavailableGames; }
            private set
            {
                _unavailableGames = value;
                RaisePropertyChanged("UnavailableGames");
                // HasUnavailableGames is derived from this list, so its change is announced too.
                RaisePropertyChanged("HasUnavailableGames");
            }
        }

        public bool HasUnavailableGames
        {
            get { return _unavailableGames != null && _unavailableGames.Count > 0; }
        }

        public bool IsSteamConnected
        {
            get { return _connected.Contains(ThirdpartWishlistPlatforms.Steam); }
        }

        public bool IsGogConnected
        {
            get { return _connected.Contains(ThirdpartWishlistPlatforms.Gog); }
        }

        public bool IsGamersgateConnected
        {
            get { return _connected.Contains(ThirdpartWishlistPlatforms.Gamersgate); }
        }

        public bool IsEnableWishlistNotification
        {
            get { return _settings != null && _settings.IsEnableWishlistNotification; }
            // SaveSetting runs without being awaited. The change is announced only after the save,
            // or after the reload on failure, so the bound value settles on what _settings then
            // holds.
            set { SaveSetting(s => s.IsEnableWishlistNotification = value, "IsEnableWishlistNotification"); }
        }

        public bool IsSubscribeNewsLetter
        {
            get { return _settings != null && _settings.IsSignUpNewsletter; }
            set { SaveSetting(s => s.IsSignUpNewsletter = value, "IsSubscribeNewsLetter"); }
        }

        public ICommand ConnectCommand
        {
            get { return _connectCommand ?? (_connectCommand = new RelayCommand<ThirdpartWishlistPlatforms>(Connect, p => !_isImporting)); }
        }

        public ICommand DisconnectCommand
        {
            get { return _disconnectCommand ?? (_disconnectCommand = new RelayCommand<ThirdpartWishlistPlatforms>(Disconnect, p => !_isImporting && _connected.Contains(p))); }
        }

        public async Task LoadGameStoreSettings()
        {
            try
            {
                // HandleResponse returns true on failure; _settings then keeps its previous value,
                // which may still be null.
                IGameStoreResponse<UserSettings> response = await _client.GetUserSettingsAsync(false);
                if (GameStoreController.HandleResponse(response, "GetUserSettings failed", false))
                    return;

                _settings = response.Data;
                RaisePropertyChanged("IsEnableWishlistNotification");
                RaisePropertyChanged("IsSubscribeNewsLetter");
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMThirdpartWishlistSync] load settings failed.\r\n{0}", ex));
            }
        }

        /// <summary>True when the wishlist is public.</summary>
        public async Task<bool> GetWishlistPrivacy()
        {
            if (_settings == null)
                await LoadGameStoreSettings();
            // Returns false both for a private wishlist and when the settings could not be loaded.
            return _settings != null && _settings.WishlistPrivacy == WishlistPrivacy.Public;
        }

        public async Task<bool> SaveWishlistPrivacy(WishlistPrivacy privacy)
        {
            if (_settings == null)
                await LoadGameStoreSettings();
            if (_settings == null)
                return false;

            // The old value is kept so a failed save can be undone, and local settings do not show
            // a privacy the server did not save.
            WishlistPrivacy old = _settings.WishlistPrivacy;
            _settings.WishlistPrivacy = privacy;
            if (await SaveSettingsAsync())
                return true;

            _settings.WishlistPrivacy = old;
            return false;
        }

        public async Task CheckThirdPartConnectStatus()
        {
            try
            {
                IGameStoreResponse<ImportWishlistConnectStatus> response = await _client.GetImportWishlistConnectStatus();
                if (GameStoreController.HandleResponse(response, "GetImportWishlistConnectStatus failed", false))
                    return;

                // Cleared only after a successful response, so a failed check keeps the previous
                // connected set.
                _connected.Clear();
                // Only entries that are connected and synced for the wishlist count. Platform
                // names are parsed ignoring case, and unknown names are skipped.
                foreach (ImportItemStatus item in response.Data.Status.Where(p => p.IsConnect && p.SyncOption == GamePlatformSyncOptions.Wishlist))
                {
                    ThirdpartWishlistPlatforms platform;
                    if (Enum.TryParse(item.PlatForm, true, out platform))
                        _connected.Add(platform);
                }
                RaisePropertyChanged("IsSteamConnected");
                RaisePropertyChanged("IsGogConnected");
                RaisePropertyChanged("IsGamersgateConnected");
                // The prompt to link a platform shows only while none is connected.
                ShowRemainedTolink = _connected.Count == 0;
                // DisconnectCommand depends on _connected, so its state is refreshed.
                RaiseCommandsCanExecuteChanged();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMThirdpartWishlistSync] connect status failed.\r\n{0}", ex));
            }
        }

        /// <summary>Reads which games of the imported wishlists the store does not sell.</summary>
        public async Task GetSyncResult()
        {
            try
            {
                IGameStoreResponse<ImportWishlistResult> response = await _client.GetImportWishlistResult();
                if (GameStoreController.HandleResponse(response, "GetImportWishlistResult failed", false))
                    return;

                // Turns one item per platform into one pair per title. An item with titles A and B
                // from distributor x gives (A, x) and (B, x); items with no title list are
                // dropped.
                UnavailableGames = response.Data.Items
                    .Where(p => p.Title != null)
                    .SelectMany(p => p.Title.Select(t => new KeyValuePair<string, string>(t, p.Distributor)))
                    .ToList();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMThirdpartWishlistSync] sync result failed.\r\n{0}", ex));
            }
        }

        public async void RefreshUnavailableGames()
        {
            // An async void wrapper for callers that cannot await GetSyncResult; its errors are
            // logged inside GetSyncResult.
            await GetSyncResult();
        }

        /// <summary>Hides what the last import showed, when a new import starts.</summary>
        public void ReSetToShowStatus()
        {
            IsShowSuccess = false;
            HasNopermession = false;
            ShowRemainedTolink = false;
            NoPermessoinWebUri.Clear();
        }

        private void Connect(ThirdpartWishlistPlatforms platform)
        {
            // The login view model is shared through the locator, so its platform is set on each
            // connect.
            VMThirdpartPlatLogin login = ViewModelLocator.GameStoreThirdpartLoginVM;
            login.Platform = platform;
            EventHandler<ThirdpartWishlistLoginArgs> handler = null;
            handler = async (s, e) =>
            {
                // The handler detaches itself first, so a later login in the same shared view
                // model does not start this import again.
                login.OnLoginComplete -= handler;
                ViewModelLocator.MainWindowVM.CloseModalWindow(login);
                await ImportAsync(platform, e.OpenId);
            };
            login.OnLoginComplete += handler;
            // The callback passed to ShowModalWindow also detaches the handler.
            ViewModelLocator.MainWindowVM.ShowModalWindow(login, true, () => login.OnLoginComplete -= handler);
        }

        /// <summary>Has the store read the wishlist of the platform's account openId into the user's wishlist.</summary>
        public async Task ImportAsync(ThirdpartWishlistPlatforms platform, string openId)
        {
            // Does nothing while another import runs or when the login produced no account id.
            if (_isImporting || string.IsNullOrEmpty(openId))
                return;

            // The platform goes to the server as its lower-case enum name; for example, Gog
            // becomes "gog".
            string platformName = platform.ToString().ToLower();
            IsImporting = true;
            // OnSyncStart and OnSyncComplete bracket the whole import, and the finally block
            // raises OnSyncComplete on every path.
            RaiseEvent(OnSyncStart);
            try
            {
                if (!await _client.ImportWishlist(platformName, openId))
                {
                    // Returning here runs the finally block but skips the connect-status refresh
                    // at the end.
                    GameStoreController.ShowTipDialog("GameStore_ImportWishlistFailed");
                    return;
                }

                IGameStoreResponse<ImportWishlistStatus> status = await _client.GetImportWishlistStatus(platformName);
                if (GameStoreController.HandleResponse(status, "GetImportWishlistStatus failed", false))
                    return;

                // On no permission, the platform's privacy settings page is recorded so the view
                // can send the user there.
                if (status.Data.StatusCode == ImportStatusNoPermission)
                {
                    NoPermessoinWebUri.Add(GetPrivacySettingsUri(platform, openId));
                    HasNopermession = true;
                }
                else if (status.Data.StatusCode == ImportStatusDone)
                {
                    // The platform's wishlist sync option is switched on before the success flag
                    // is shown.
                    await _client.SetGamePlatformSyncConfig(platform, GamePlatformSyncOptions.Wishlist, true);
                    IsShowSuccess = true;
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMThirdpartWishlistSync] import from {0} failed.\r\n{1}", platformName, ex));
            }
            finally
            {
                IsImporting = false;
                RaiseEvent(OnSyncComplete);
            }

            // Reached after a normal finish or a caught exception, but not after the early returns
            // above.
            await CheckThirdPartConnectStatus();
        }

        private async void Disconnect(ThirdpartWishlistPlatforms platform)
        {
            try
            {
                IGameStoreResponse response = await _client.DisableImportWishlist(platform.ToString().ToLower());
                if (GameStoreController.HandleResponse(response, "DisableImportWishlist failed"))
                    return;

                // The connected set and the unavailable games are read again only after a
                // successful disable.
                await CheckThirdPartConnectStatus();
                await GetSyncResult();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMThirdpartWishlistSync] disconnect {0} failed.\r\n{1}", platform, ex));
            }
        }

        private static string GetPrivacySettingsUri(ThirdpartWishlistPlatforms platform, string openId)
        {
            // The first platform's page is built from openId and the second's is fixed; any other
            // value gets the default page.
            switch (platform)
            {
                case ThirdpartWishlistPlatforms.Steam:
                    return string.Format("https://steamcommunity.com/profiles/{0}/edit/settings", openId);
                case ThirdpartWishlistPlatforms.Gog:
                    return "https://www.gog.com/account/settings/privacy";
                default:
                    return "https://www.gamersgate.com/account/settings";
            }
        }

        private async void SaveSetting(Action<UserSettings> change, string propertyName)
        {
            // Nothing is changed when the settings cannot be loaded.
            if (_settings == null)
                await LoadGameStoreSettings();
            if (_settings == null)
                return;

            change(_settings);
            // On a failed save the settings are read again from the server, replacing the local
            // change.
            if (!await SaveSettingsAsync())
                await LoadGameStoreSettings();
            // Raised on both paths so the bound control shows what _settings now holds.
            RaisePropertyChanged(propertyName);
        }

        private async Task<bool> SaveSettingsAsync()
        {
            try
            {
                IGameStoreResponse response = await _client.UpdateUserSettingsAsync(_settings);
                // True means saved. HandleResponse reports failure as true, and an exception also
                // yields false.
                return !GameStoreController.HandleResponse(response, "UpdateUserSettings failed", false);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMThirdpartWishlistSync] save settings failed.\r\n{0}", ex));
                return false;
            }
        }

        private void RaiseEvent(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void RaiseCommandsCanExecuteChanged()
        {
            // Commands are created on first access; a command not yet created has nothing to
            // refresh.
            if (_connectCommand != null)
                _connectCommand.RaiseCanExecuteChanged();
            if (_disconnectCommand != null)
                _disconnectCommand.RaiseCanExecuteChanged();
        }
    }
}
