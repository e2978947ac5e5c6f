/*
 * Drives a game store's navigation bar: loading a view starts an async initialization that checks
 * manual offline mode, makes sure the user is signed in online, calls the store client's Init,
 * then builds the region and currency pickers. Progress is kept as a view state (NotInitialized,
 * Initializing, Normal, Error) and mirrored into the attached view whenever one is present.
 * Picking a region also picks its mapped currency, and both choices are pushed to the static
 * GameStoreClientEx, except while the lists are being rebuilt. GetNewPage turns a navigation type
 * into a page view model, with a version check first. The file also holds the picker item types
 * and a small third-party login view model.
 */
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Storage;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library;
using Ixtelin.Emily.Common;
using Ixtelin.Evnelia.Model.Settings;
using System.Security.Cryptography;
using Ixtelin.Evnelia.Model.SSO;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMGameStoreNavigation : BaseNavigationViewModel
    {
        /// <summary>
        /// Null whenever no view is attached; state changes still land in _viewState, so
        /// OnViewLoaded can bring a newly attached view up to date.
        /// </summary>
        private IGameStoreNavigationView _view = null;
        private GameStoreNavigationViewStates _viewState = GameStoreNavigationViewStates.NotInitialized;
        /// <summary>
        /// Kept so OnLanguageChanged can rebuild the error text in the new language without running
        /// initialization again.
        /// </summary>
        private int _lastestErrorCode = 0;
        /// <summary>
        /// The two flags are true only inside InitCurrencyItems and InitRegionItems; while they are
        /// set, the selection setters change the value but do not push it to the store client.
        /// </summary>
        private bool _isCurrencyInitializing = false;
        private bool _isRegionInitializing = false;

        #region Properties

        public const string CurrencyItemsPropertyName = "CurrencyItems";
        /// <summary>
        /// Starts as an empty list, not null, so the lookup in SelectedRegionItem's setter works
        /// before initialization has run.
        /// </summary>
        private IEnumerable<CurrencyItem> _currencyItems = new List<CurrencyItem>();
        public IEnumerable<CurrencyItem> CurrencyItems
        {
            get
            {
                return _currencyItems;
            }

            set
            {
                // Reference comparison, so assigning a new list with the same contents still
                // raises the change.
                if (_currencyItems == value)
                    return;
                _currencyItems = value;
                RaisePropertyChanged(CurrencyItemsPropertyName);
            }
        }

        public const string SelectedCurrencyItemPropertyName = "SelectedCurrencyItem";
        private CurrencyItem _selectedCurrencyItem = null;
        public CurrencyItem SelectedCurrencyItem
        {
            get
            {
                return _selectedCurrencyItem;
            }

            set
            {
                if (_selectedCurrencyItem == value)
                    return;
                _selectedCurrencyItem = value;
                RaisePropertyChanged(SelectedCurrencyItemPropertyName);

                // A null selection is never sent to the client.
                if((_selectedCurrencyItem != null) && (!_isCurrencyInitializing))
                {
                    GameStoreClientEx.SetCurrentCurrencyInfo(_selectedCurrencyItem.ISOName);
                }
            }
        }

        public const string RegionItemsPropertyName = "RegionItems";
        private IEnumerable<RegionItem> _regionItems = new List<RegionItem>();
        public IEnumerable<RegionItem> RegionItems
        {
            get
            {
                return _regionItems;
            }

            set
            {
                if (_regionItems == value)
                    return;
                _regionItems = value;
                RaisePropertyChanged(RegionItemsPropertyName);
            }
        }

        public const string SelectedRegionItemPropertyName = "SelectedRegionItem";
        private RegionItem _selectedRegionItem = null;
        public RegionItem SelectedRegionItem
        {
            get
            {
                return _selectedRegionItem;
            }

            set
            {
                if (_selectedRegionItem == value)
                    return;
                _selectedRegionItem = value;
                RaisePropertyChanged(SelectedRegionItemPropertyName);

                if ((_selectedRegionItem != null) && (!_isRegionInitializing))
                {
                    // Example: if the mapping holds GB→GBP and CurrencyItems has a GBP entry, the
                    // currency picker moves to GBP as well. A region with no mapping entry, or one
                    // whose currency is not in the list, leaves the currency as it was.
                    var regionCurrencyMapping = GameStoreClientEx.GetRegionCurrencyMapping();
                    if (regionCurrencyMapping.ContainsKey(_selectedRegionItem.ISOName))
                    {
                        var currencyISOName = regionCurrencyMapping[_selectedRegionItem.ISOName];
                        var currencyItem = _currencyItems.FirstOrDefault(p => p.ISOName == currencyISOName);
                        if (currencyItem != null)
                        {
                            // Goes through the property setter, not the field, so the change is
                            // raised and the currency is pushed to the client before the region
                            // is.
                            SelectedCurrencyItem = currencyItem;
                        }
                    }

                    GameStoreClientEx.SetCurrentRegionInfo(_selectedRegionItem.ISOName);
                }
            }
        }

        private RelayCommand showLegalNoticeCommand;
        public RelayCommand ShowLegalNoticeCommand
        {
            // Created on first read and reused after that.
            get { return showLegalNoticeCommand ?? (showLegalNoticeCommand = new RelayCommand(ExecuteShowLegalNoticeCommand, CanExecuteShowLegalNoticeCommand)); }
        }

        private bool CanExecuteShowLegalNoticeCommand()
        {
            return true;
        }

        private void ExecuteShowLegalNoticeCommand()
        {
            // Opens a fresh VMLegalNotice as a modal window of the main window every time the
            // command runs.
            ViewModelLocator.MainWindowVM.ShowModalWindow<VMLegalNotice>(new VMLegalNotice());
        }


        #endregion Properties

        public VMGameStoreNavigation() : base()
        {
            Index = 1;

            // From now on, every language-change message refreshes the localized names on this
            // instance.
            Messenger.Default.Register<NotificationMessage<LanguageType>>(this, new Action<NotificationMessage<LanguageType>>(OnLanguageChanged));
        }

        /// <summary>
        /// Writes the backing fields directly, so it raises no change events and sends nothing to
        /// the store client.
        /// </summary>
        private void CreateDesignData()
        {
            List<CurrencyItem> currencyItems = new List<CurrencyItem>();
            currencyItems.Add(new CurrencyItem
            {
                ISOName = "USD",
                ShortName = "USD",
                LongName = "UNITED STATES DOLLER",
                ShortDescription = "$ USD"
            });
            currencyItems.Add(new CurrencyItem
            {
                ISOName = "AUD",
                ShortName = "AUD",
                LongName = "AUSTRALIA DOLLER",
                ShortDescription = "$ AUD"
            });
            currencyItems.Add(new CurrencyItem
            {
                ISOName = "NOK",
                ShortName = "NOK",
                LongName = "NORWAY DOLLER",
                ShortDescription = "kr NOK"
            });
            _currencyItems = currencyItems;
            _selectedCurrencyItem = _currencyItems.First();

            List<RegionItem> regionItems = new List<RegionItem>();
            regionItems.Add(new RegionItem
            {
                ISOName = "US",
                Description = "UNITED STATES"
            });
            regionItems.Add(new RegionItem
            {
                ISOName = "AU",
                Description = "AUSTRALIA"
            });
            regionItems.Add(new RegionItem
            {
                ISOName = "NO",
                Description = "NORWAY"
            });
            _regionItems = regionItems;
            _selectedRegionItem = _regionItems.First();
        }

        public void OnViewLoaded(IGameStoreNavigationView view)
        {
            _view = view;
            // While initialization is still running, the new view is only told to show the busy
            // state. Any other state, Normal included through the default branch, runs Init again.
            switch (_viewState)
            {
                case GameStoreNavigationViewStates.Initializing:
                    ViewStateToInitializing();
                    break;
                case GameStoreNavigationViewStates.NotInitialized:
                case GameStoreNavigationViewStates.Error:
                    Init();
                    break;
                default:
                    Init();
                    break;
            }
            
        }

        public void OnViewUnloaded()
        {
            _view = null;
        }

        /// <summary>
        /// CurrentPage is set before the version check so that both the check's retry and the
        /// big-data record see the requested page.
        /// </summary>
        public IBaseViewModel GetNewPage(GameStoreNavigationType navType)
        {
            CurrentPage = navType;

            // Until the store has said this client is new enough, the version check stands before the page it opens.
            if (VMCheckVersion.IsVersionCompatiable != true)
            {
                // The callback calls GetNewPage again with the same type, so the check is repeated
                // until VMCheckVersion.IsVersionCompatiable is true.
                return new VMCheckVersion(ViewModelLocator.GameStoreClientEx, () => GetNewPage(navType));
            }

            //Record Navigation Info For BigData
            RecordNavigationBigData();

            // Each case takes the shared instance from ViewModelLocator and makes it ActiveVM. A
            // type not listed here returns null and leaves ActiveVM unchanged.
            switch (navType)
            {
                case GameStoreNavigationType.Latest:
                    {
                        var latestVM = ViewModelLocator.GameStoreLatestVM;
                        ActiveVM = latestVM;
                        return latestVM;
                    }
                case GameStoreNavigationType.Promotions:
                    {
                        var allPromotionVM = ViewModelLocator.GameStoreAllPromotionsVM;
                        ActiveVM = allPromotionVM;
                        return allPromotionVM;
                    }
                case GameStoreNavigationType.AllGames:
                    {
                        ActiveVM = ViewModelLocator.GameStoreAllGamesVM;
                        return ActiveVM;
                    }
                case GameStoreNavigationType.Recommended:
                    {
                        var recommendedVM = ViewModelLocator.GameStoreRecommendedVM;
                        ActiveVM = recommendedVM;
                        return recommendedVM;
                    }
                case GameStoreNavigationType.WishList:
                    {
                        var wishListVM = ViewModelLocator.GameStoreWishListVM;
                        ActiveVM = wishListVM;
                        return wishListVM;
                    }
            }
            return null;
        }

        /// <summary>
        /// async void, so GetNewPage does not wait for it. Every exception is caught and logged
        /// here, because none would reach the caller. It records nothing unless the main window's
        /// active view model is a VMMainNavigation and the detect module exists.
        /// </summary>
        private async void RecordNavigationBigData()
        {
            try
            {
                var mainVM = ViewModelLocator.MainWindowVM.ActiveVM as VMMainNavigation;
                var module = DCSService.GetDetectModule<Ixtelin.Evnelia.Model.BigData.Interfaces.INavigationBarDetectModule>();
                if (mainVM != null && module != null)
                {
                    module.PageChanged(mainVM.CurrentPage, CurrentPage);
                    await module.SerializeAvroDataToFileAync();
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMGameStoreNavigation] RecordNavigationBigData failed.\r\n{0}", ex));
            }
        }

        /// <summary>
        /// Updates the existing items in place. LongName and Description raise their own change
        /// events, so bound lists refresh without being rebuilt and the selections stay as they
        /// are.
        /// </summary>
        private void OnLanguageChanged(NotificationMessage<LanguageType> msg)
        {
            if (_currencyItems != null)
            {
                foreach (var item in _currencyItems)
                {
                    item.LongName = GetCurrencyLongName(item.ISOName);
                }
            }

            if (_regionItems != null)
            {
                foreach (var item in _regionItems)
                {
                    item.Description = GetRegionDescription(item.ISOName);
                }
            }

            if (_viewState == GameStoreNavigationViewStates.Error)
            {
                ViewStateToErrorByCode((GameStoreResponseStatuses)_lastestErrorCode);
            }
        }

        /// <summary>
        /// async void started from OnViewLoaded. Every path ends in either Normal or an error
        /// state, and the Initializing state is set first so the view shows busy at once.
        /// </summary>
        private async void Init()
        {
            ViewStateToInitializing();

            // Manual offline mode ends in the Failed error without trying to sign in or reach the
            // store.
            if ((DataRepository.Default["UserConfig"] as UserConfig).ManualOfflineMode)
            {
                ViewStateToErrorByCode(GameStoreResponseStatuses.Failed);
                return;
            }

            if (await TryEnsureUserLogin() == false)
            {
                ViewStateToErrorByCode(GameStoreResponseStatuses.Failed);
                return;
            }

            var client = ViewModelLocator.GameStoreClientEx;
            // Created ahead of the call so the catch block has an object to fill in when Init
            // throws.
            IGameStoreResponse initExchangeResponse = new GameStoreResponse();
            try
            {
                initExchangeResponse = await client.Init();
            }
            catch (Exception ex)
            {
                initExchangeResponse.Description = ex.ToString();
                initExchangeResponse.Status = GameStoreResponseStatuses.HttpError;

                UtilityHelper.PrintLog(string.Format("[GameStoreNavigation] [Init] Init failed.\r\n{0}", ex));
            }
            if (initExchangeResponse.Status != GameStoreResponseStatuses.Success)
            {
                var initStatus = initExchangeResponse.Status;
                // A Failed result from Init is reported as HttpError, the same code a thrown
                // exception gives, so the user sees the same message either way.
                if (initStatus == GameStoreResponseStatuses.Failed)
                {
                    initStatus = GameStoreResponseStatuses.HttpError;
                }
                ViewStateToErrorByCode(initStatus);
                return;
            }

            // The pickers are only built after Init has succeeded.
            InitRegionItems();
            InitCurrencyItems();

            ViewStateToNormal();
        }


        /// <summary>
        /// Returns true straight away if the account service is already online. Otherwise it tries
        /// auto login, then switches a user who is in offline mode to online mode. Any failed step
        /// gives false.
        /// </summary>
        private async Task<bool> TryEnsureUserLogin()
        {
            if (AccountService.IsOnline)
                return true;

            var autologinResult = await ServiceLocator.AccountService.TryAutoLoginAsync();
            if (autologinResult != SSOStatus.Succeed)
            {
                return false;
            }

            if (Ixtelin.Emily.Common.Singleton<MainStorage>.Instance.CurrentUser.OfflineMode)
            {
                // Task.Run moves the mode switch off the calling thread while the method awaits
                // its result.
                var switchResult = await Task.Run(() => Ixtelin.Emily.Common.Singleton<MainStorage>.Instance.SwitchToOnlineMode());
                if (switchResult != LoginStatus.Successful)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one item per distinct currency, not per region. Example: two regions that both
        /// map to EUR give a single EUR item, and that item keeps the RegionISOName of whichever
        /// region came first. Every region returned must have an entry in the mapping, or the
        /// dictionary indexer throws.
        /// </summary>
        private void InitCurrencyItems()
        {
            _isCurrencyInitializing = true;
            try
            {
                List<RegionInfo> ArrayRegionInfo = GameStoreClientEx.GetAllRegionInfos();
                Dictionary<string, string> ArrayRegionCurrencyInfo = GameStoreClientEx.GetRegionCurrencyMapping();
                RegionInfo currentRegionInfo = GameStoreClientEx.GetCurrentCurrencyInfo();

                List<CurrencyItem> currencyItems = new List<CurrencyItem>();
                CurrencyItem currentCurrencyItem = null;

                foreach (var regionInfo in ArrayRegionInfo)
                {
                    var ISO2Name = regionInfo.TwoLetterISORegionName;
                    var ISOName = ArrayRegionCurrencyInfo[ISO2Name];

                    if (!currencyItems.Any(p => p.ISOName == ISOName))
                    {
                        var symbol = UtilityHelper.GetGameStoreCurrencySymbol(regionInfo);
                        CurrencyItem item = new CurrencyItem()
                        {
                            RegionISOName = ISO2Name,
                            ISOName = ISOName,
                            ShortName = ISOName,
                            LongName = GetCurrencyLongName(ISOName),
                            ShortDescription = string.Format("{0} {1}", symbol, ISOName)
                        };
                        currencyItems.Add(item);

                        // The selection is matched on the current currency's ISOCurrencySymbol. If
                        // nothing matches, SelectedCurrencyItem ends up null.
                        if (item.ISOName == currentRegionInfo.ISOCurrencySymbol)
                        {
                            currentCurrencyItem = item;
                        }
                    }
                }
                // ShortName is the same as ISOName, so the list is alphabetical by code, e.g. AUD,
                // EUR, USD.
                currencyItems.Sort((left, right) => { return left.ShortName.CompareTo(right.ShortName); });

                CurrencyItems = currencyItems;
                // Sets the field and raises the change by hand, so the setter's push to the client
                // is skipped. Any other write to the selection during this window is also kept
                // local by the flag.
                _selectedCurrencyItem = currentCurrencyItem;
                RaisePropertyChanged(SelectedCurrencyItemPropertyName);
            }
            finally
            {
                // Cleared in finally, so an exception during the build cannot leave the selection
                // setters muted.
                _isCurrencyInitializing = false;
            }
        }

        private void InitRegionItems()
        {
            _isRegionInitializing = true;
            try
            {
                // The instance client is used only for the server-state query; region data comes
                // from the static GameStoreClientEx.
                var client = ViewModelLocator.GameStoreClientEx;
                List<RegionInfo> ArrayRegionInfo = GameStoreClientEx.GetAllRegionInfos();
                RegionInfo currentRegionInfo = GameStoreClientEx.GetCurrentRegionInfo();

                List<RegionItem> regionItems = new List<RegionItem>();
                RegionItem currentRegionItem = null;
                // A region is listed only if its code is one of these six and its server state is
                // not Close, so the list holds at most six entries.
                var regionWhiteList = new string[] { "US", "GB", "CA", "FR", "DE", "BR" };
                foreach (var region in ArrayRegionInfo)
                {
                    if (regionWhiteList.Any(p => p == region.TwoLetterISORegionName) && client.GetRegionServerState(region.TwoLetterISORegionName) != ServerStates.Close)
                    {
                        RegionItem item = new RegionItem()
                        {
                            ISOName = region.TwoLetterISORegionName,
                            Description = GetRegionDescription(region.TwoLetterISORegionName)
                        };

                        regionItems.Add(item);

                        // If the current region is filtered out, SelectedRegionItem ends up null.
                        if (item.ISOName == currentRegionInfo.TwoLetterISORegionName)
                        {
                            currentRegionItem = item;
                        }
                    }
                }
                // Sorted by the localized description, so the order depends on the language at
                // build time. OnLanguageChanged renames items in place but does not re-sort them.
                regionItems.Sort((left, right) => { return left.Description.CompareTo(right.Description); });

                RegionItems = regionItems;
                _selectedRegionItem = currentRegionItem;
                RaisePropertyChanged(SelectedRegionItemPropertyName);

            }
            finally
            {
                _isRegionInitializing = false;
            }
        }

        private string GetCurrencyLongName(string ISOName)
        {
            // Example: "USD" looks up the resource key "GameStore_CurrencyLongName_USD".
            return UtilityHelper.GetStringResources(string.Format("GameStore_CurrencyLongName_{0}", ISOName));
        }

        private string GetRegionDescription(string ISOName)
        {
            // Example: "US" looks up the resource key "GameStore_RegionLongName_US".
            return UtilityHelper.GetStringResources(string.Format("GameStore_RegionLongName_{0}", ISOName));
        }

        /// <summary>
        /// Each ViewStateTo method records the state before touching the view, so the state is kept
        /// even when no view is attached.
        /// </summary>
        private void ViewStateToNotInitialized()
        {
            _viewState = GameStoreNavigationViewStates.NotInitialized;
            if (_view != null)
            {
                _view.StateToNotInitialized();
            }
        }

        private void ViewStateToInitializing()
        {
            _viewState = GameStoreNavigationViewStates.Initializing;
            if (_view != null)
            {
                _view.StateToInitializing();
            }
        }

        private void ViewStateToNormal()
        {
            _viewState = GameStoreNavigationViewStates.Normal;
            if (_view != null)
            {
                _view.StateToNormal();
            }
        }

        private void ViewStateToErrorByCode(GameStoreResponseStatuses code)
        {
            // The code is stored as an int alongside the message so the message can be rebuilt
            // after a language change.
            string errorMsg = GameStoreController.GetErrorMessage(code);
            _lastestErrorCode = (int)code;
            ViewStateToError(errorMsg);
        }

        private void ViewStateToError(string message)
        {
            _viewState = GameStoreNavigationViewStates.Error;
            if (_view != null)
            {
                _view.StateToError(message);
            }
        }
    }

    /// <summary>
    /// Of these properties, only LongName raises a change event, because it is the only one
    /// rewritten after creation, on a language change.
    /// </summary>
    public class CurrencyItem : ObservableObject
    {
        public string RegionISOName
        {
            get;
            set;
        }
        public string ISOName
        {
            get;
            set;
        }
        public string ShortName
        {
            get;
            set;
        }

        public const string LongNamePropertyName = "LongName";
        private string _longName;
        public string LongName
        {
            get
            {
                return _longName;
            }
            set
            {
                if (_longName == value)
                    return;
                _longName = value;
                RaisePropertyChanged(LongNamePropertyName);
            }
        }

        public string ShortDescription
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Description raises a change event because OnLanguageChanged rewrites it in place.
    /// </summary>
    public class RegionItem : ObservableObject
    {
        public string ISOName
        {
            get;
            set;
        }

        public const string DescriptionPropertyName = "Description";
        private string _description;
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description == value)
                    return;
                _description = value;
                RaisePropertyChanged(DescriptionPropertyName);
            }
        }
    }


    /// <summary>
    /// Holds a chosen platform, exposes its login address, and collects a user name; running
    /// InputUsername raises OnLoginComplete with that name, and the command works only once per
    /// instance.
    /// </summary>
    public class VMThirdpartPlatLogin : BaseViewModel
    {
        ThirdpartWishlistPlatforms platform;
        public ThirdpartWishlistPlatforms Platform
        {
            get
            {
                return platform;
            }
            set
            {
                if (platform != value)
                {
                    platform = value;
                    RaisePropertyChanged("Platform");
                }
            }
        }

        /// <summary>
        /// Worked out again on every read. Setting Platform raises a change only for "Platform",
        /// not for "Url".
        /// </summary>
        public string Url
        {
            get
            {
                return GetPlatformLoginUri(platform);
            }
        }

        string username;
        public string Username
        {
            get
            {
                return username;
            }
            // Raises no property change of its own; it only makes the command re-check whether it
            // can run.
            set
            {
                username = value;
                ((RelayCommand)InputUsername).RaiseCanExecuteChanged();
            }
        }

        RelayCommand inputUsername;
        public ICommand InputUsername
        {
            get
            {
                // Created on first read. Running it hands Username to OnLoginComplete as the open
                // id, then sets canLogin to false so the command stays disabled from then on.
                return inputUsername ?? (inputUsername = new RelayCommand(
                () =>
                {
                    RaiseLoginCompleteEvent(Username);
                    canLogin = false;
                    inputUsername.RaiseCanExecuteChanged();
                },
                () =>
                {
                    // Needs a non-empty name and a login that has not been sent yet.
                    return !String.IsNullOrEmpty(Username) && canLogin;
                }));
            }
        }

        public event EventHandler<ThirdpartWishlistLoginArgs> OnLoginComplete;
        public void RaiseLoginCompleteEvent(string openId)
        {
            if (OnLoginComplete != null)
                OnLoginComplete(this, new ThirdpartWishlistLoginArgs(openId));
        }

        /// <summary>
        /// Only the Steam case returns an address; the other two listed platforms, and any other
        /// value, give an empty string.
        /// </summary>
        private static string GetPlatformLoginUri(ThirdpartWishlistPlatforms platform)
        {
            switch (platform)
            {
                case ThirdpartWishlistPlatforms.Gog:
                    return "";
                case ThirdpartWishlistPlatforms.Gamersgate:
                    return "";
                case ThirdpartWishlistPlatforms.Steam:
                    return "https://steamcommunity.com/openid/login?openid.ns=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0&openid.mode=checkid_setup&openid.return_to=http%3A%2F%2Fdeals.store.example&openid.realm=http%3A%2F%2Fdeals.store.example&openid.ns.sreg=http%3A%2F%2Fopenid.net%2Fextensions%2Fsreg%2F1.1&openid.claimed_id=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0%2Fidentifier_select&openid.identity=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0%2Fidentifier_select";
            }
            return "";
        }

        /// <summary>
        /// Starts true and is only ever set to false, by the command's execute action.
        /// </summary>
        private bool canLogin = true;
    }

    /// <summary>
    /// Carries the id passed to RaiseLoginCompleteEvent to the OnLoginComplete handlers.
    /// </summary>
    public class ThirdpartWishlistLoginArgs : EventArgs
    {
        public string OpenId { get; set; }
        public ThirdpartWishlistLoginArgs(string id)
        {
            OpenId = id;
        }
    }
}
