/*
 * Provides the group view models for the latest-deals screen. VMLatestGameGroup wraps one
 * category: it builds an incremental games source and a localized title, and offers commands that
 * open a game's deals or the full category list. Status changes on the source go to the parent
 * VMLatest, which refreshes its state and, once loading is idle, may update a center game and
 * start its check timer. DealsOfTheDayGroup adds feature games and promotions loaded
 * asynchronously at construction. Its commands open these as web links, coupons with an
 * authentication parameter, game pages or categories.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Ixtelin.Emily.Common;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Storage;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMLatestGameGroup : ObservableObject
    {
        /// <summary>
        /// The category supplies the title and is the target that More opens.
        /// </summary>
        private Category _category;
        /// <summary>
        /// The parent screen; it is told of status changes and used to look up categories by ID.
        /// </summary>
        protected VMLatest _parent;

        #region [Title]

        public const string TitlePropertyName = "Title";

        private string _title;

        #endregion [Title]

        #region [Games]

        public const string GamesPropertyName = "Games";

        private IncrementalLoadingSource<GameThumbnailViewModel> _games;

        #endregion [Games]

        public VMLatestGameGroup(VMLatest parent, Category category)
        {
            _parent = parent;

            _category = category;
            // CreateGamesSource is virtual and runs from this constructor, so an override runs
            // before any derived constructor body and should depend only on its category argument.
            _games = CreateGamesSource(category);
            // PropertyChangedEventManager subscribes weakly, and an empty property name delivers
            // every property change; Games_PropertyChanged then keeps only Status.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(_games, Games_PropertyChanged, string.Empty);
            // The handler is attached before ReadyToLoading, so status changes from this point on
            // reach the parent.
            _games.ReadyToLoading();

            RefreshTitle();                      
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value)
                    return;

                _title = value;
                RaisePropertyChanged(TitlePropertyName);
            }
        }

        public IncrementalLoadingSource<GameThumbnailViewModel> Games
        {
            get { return _games; }
            set
            {
                if (_games == value)
                    return;

                _games = value;
                RaisePropertyChanged(GamesPropertyName);                
            }
        }

        #region [GotoDealsCommand]

        private RelayCommand<GameThumbnailViewModel> _gotoDealsCommand;
        public ICommand GotoDealsCommand
        {
            get
            {
                // The command is created on first access and reused; CanGoToDeals disables it when
                // the parameter is null.
                return _gotoDealsCommand ?? (_gotoDealsCommand = new RelayCommand<GameThumbnailViewModel>(GoToDeals, CanGoToDeals));
            }
        }
        public void GoToDeals(GameThumbnailViewModel itemVM)
        {
            GoToDealsInner(itemVM.Game);             
        }

        /// <summary>
        /// The order of checks picks the target. Being offline aborts, and a giveaway opens its own
        /// page whatever its type. Game, Bundle and HumbleBundle each open their own view, and any
        /// other type does nothing.
        /// </summary>
        protected void GoToDealsInner(Game item)
        {
            if (GameStoreController.CheckIsOffline(true))
                return;

            if (item.IsGiveaway)
            {
                GameStoreController.NavigateToView(new VMGiveAway(item.GiveawayUrl));
                return;
            }

            if (item.Type == GameTypes.Game)
            {
                VMComparePrices vm = ViewModelLocator.GameStoreComparePricesVM;
                vm.Initlize(GameStoreController.Transform(item), true, true);
                GameStoreController.NavigateToView(vm);

                try
                {
                    // The comparison is reported to the detect module after navigation. A failure
                    // there is only logged, so the navigation stays in place.
                    DCSService.GetDetectModule<IDealsDetectModule>().ComparePrice(item.Name);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[VMLatestNew] [GoToDealsInner] collect bigdata failed.\r\n{0}", ex));
                }
            }
            else if (item.Type == GameTypes.Bundle)
            {
                VMBundlePrices vm = ViewModelLocator.GameStoreBundlePricesVM;
                vm.Initlize(GameStoreController.Transform(item));
                GameStoreController.NavigateToView(vm);
            }
            else if (item.Type == GameTypes.HumbleBundle)
            {
                var h = new VMHumbleBundleDetail
                {
                    Game = item
                };
                // Navigation happens before ViewLoad, so the detail view is already shown when its
                // load step runs.
                GameStoreController.NavigateToView(h);
                h.ViewLoad(null);
            }
        }

        public bool CanGoToDeals(GameThumbnailViewModel item)
        {
            return item != null;
        }


        #endregion [GotoDealsCommand]

        #region [MoreCommand]

        private RelayCommand _moreCommand;
        public ICommand MoreCommand
        {
            get { return _moreCommand ?? (_moreCommand = new RelayCommand(More, CanMore)); }
        }
        /// <summary>
        /// Virtual so that derived groups can change when More is allowed or where it goes.
        /// </summary>
        public virtual bool CanMore()
        {
            return true;
        }
        public virtual void More()
        {
            // Opens the full game list for this group's category.
            GameStoreController.NavigateToView(new VMLatestGames(_category));
        }
        #endregion [MoreCommand]

        /// <summary>
        /// Recomputes the title for the current language and invalidates the best deal of each
        /// loaded thumbnail. If there is no source, only the title is refreshed.
        /// </summary>
        public virtual void RefreshLanguage()
        {
            RefreshTitle();

            IncrementalLoadingSource<GameThumbnailViewModel> games = _games;
            if (games == null)
                return;

            foreach (GameThumbnailViewModel vm in games)
                if (vm.Game.BestDeal != null)
                    vm.Game.BestDeal.InvalidateProperty();
        }

        private void Games_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Status")
                return;

            // Kept in a local so the parent used below is the same one throughout the handler.
            VMLatest vmNew = _parent;
            vmNew.RefreshStatus();
            
            //Center game may be created.
            if (Games.Status == IncrementalLoadingStatuses.Idle)
            {
                if (vmNew.UpdateCenterGame())
                {
                    vmNew.StartCenterGameCheckTimer();                    
                }
            }
        }
        
        protected virtual IncrementalLoadingSource<GameThumbnailViewModel> CreateGamesSource(Category category)
        {
            return new LatestGameGroupSource(category);
        }

        /// <summary>
        /// Picks a title from the category's per-language table using the user's language, and
        /// falls back to the category's Title. Any exception is logged and leaves Title as it was.
        /// </summary>
        private void RefreshTitle()
        {
            try
            {
                UserConfig config = DataRepository.Default["UserConfig"] as UserConfig;
                // The language enum name is lowercased and underscores become hyphens, so a value
                // named Zh_Tw gives zh-tw, which is compared with the table's keys.
                string language = config.Language.ToString().ToLower().Replace('_', '-');

                Category category = _category;
                string title = null;

                if (category.Languages != null)
                {
                    // Keys are lowercased before comparing, so their case in the table does not
                    // matter, and the first match is used.
                    var key = category.Languages.Keys.FirstOrDefault(p => p.ToLower() == language);
                    if (!string.IsNullOrEmpty(key))
                        title = category.Languages[key];
                }

                // A missing table, a missing key or an empty entry all fall back to the category's
                // Title.
                if (string.IsNullOrEmpty(title))
                    title = category.Title;

                Title = title;

            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMLatest] [RefreshTitle] failed.\r\n{0}", ex));
            }
        }

        private void PrintLog(string url)
        {
            UtilityHelper.PrintLog(url);
        }
    }

    /// <summary>
    /// Extends the category group with feature games and promotions. Both lists start null and are
    /// filled by loads started in the constructor that are not awaited.
    /// </summary>
    public class DealsOfTheDayGroup : VMLatestGameGroup
    {
        #region [IsLoadingFeatureGames]

        public const string IsLoadingFeatureGamesPropertyName = "IsLoadingFeatureGames";

        private bool _isLoadingFeatureGames;

        #endregion [IsLoadingFeatureGames]

        #region [IsLoadingAds]

        public const string IsLoadingAdsPropertyName = "IsLoadingAds";

        private bool _isLoadingAds;

        #endregion [IsLoadingAds]

        #region [FeatureGames]

        public const string FeatureGamesPropertyName = "FeatureGames";

        private ObservableCollection<FeatureGameViewModel> _featureGamers;

        #endregion [FeatureGames]

        #region [Ads]

        public const string AdsPropertyName = "Ads";

        private ObservableCollection<Promotion> _ads;

        #endregion [Ads]

        #region [Game]

        public const string GamePropertyName = "Game";

        /// <summary>
        /// A single thumbnail exposed as Game; its best deal is also invalidated in
        /// RefreshLanguage.
        /// </summary>
        private GameThumbnailViewModel _game;

        #endregion [Game]

        public DealsOfTheDayGroup(VMLatest parent, Category category)
            : base(parent, category)
        {
            // The base constructor has already created the source and called ReadyToLoading. This
            // starts a first batch of 10 without awaiting it, so construction finishes while
            // loading continues.
            Games.LoadMoreItemsAsync(System.Threading.CancellationToken.None, 10);

            // Both loads are async void and run alongside the games load. They report only through
            // their properties and the parent's RefreshStatus, and their errors are logged rather
            // than thrown.
            LoadFeatureGames();
            LoadAds();
        }

        public bool IsLoadingFeatureGames
        {
            get { return _isLoadingFeatureGames; }
            set
            {
                if (_isLoadingFeatureGames == value)
                    return;

                _isLoadingFeatureGames = value;
                RaisePropertyChanged(IsLoadingFeatureGamesPropertyName);
            }
        }

        public bool IsLoadingAds
        {
            get { return _isLoadingAds; }
            set
            {
                if (_isLoadingAds == value)
                    return;

                _isLoadingAds = value;
                RaisePropertyChanged(IsLoadingAdsPropertyName);
            }
        }

        public ObservableCollection<FeatureGameViewModel> FeatureGames
        {
            get { return _featureGamers; }
            set
            {
                if (_featureGamers == value)
                    return;

                _featureGamers = value;
                RaisePropertyChanged(FeatureGamesPropertyName);
            }
        }

        public ObservableCollection<Promotion> Ads
        {
            get { return _ads; }
            set
            {
                if (_ads == value)
                    return;

                _ads = value;
                RaisePropertyChanged(AdsPropertyName);
            }
        }

        #region [Game]

        public GameThumbnailViewModel Game
        {
            get { return _game; }
            set
            {
                if (_game == value)
                    return;

                _game = value;
                RaisePropertyChanged(GamePropertyName);
            }
        }

        #endregion [Game]

        #region [OpenFeatureGameLinkCommand]
        private RelayCommand<FeatureGameViewModel> _openFeatureGameLinkCommand;
        public ICommand OpenFeatureGameLinkCommand
        {
            get
            {
                // The command is created on first access and reused; its CanExecute is
                // CanOpenFeatureGameLink.
                return _openFeatureGameLinkCommand ?? (_openFeatureGameLinkCommand = new RelayCommand<FeatureGameViewModel>(OpenFeatureGameLink, CanOpenFeatureGameLink));
            }
        }

        /// <summary>
        /// Each feature type has its own rule. Url and Coupon need an absolute http or https link,
        /// Game needs a game, and Category needs an ID of 0 or more. Other types, and a null view
        /// model or feature, are rejected.
        /// </summary>
        public bool CanOpenFeatureGameLink(FeatureGameViewModel fgVM)
        {
            if (fgVM == null || fgVM.FeatureGame == null)
                return false;

            FeatureGame fg = fgVM.FeatureGame;
            
            if(fg.Type == FeatureTypes.Url)
                return IsWebUri(fg.LinkUri);
            
            if(fg.Type == FeatureTypes.Game)
                return fg.Game != null;

            if(fg.Type == FeatureTypes.Coupon)
                return IsWebUri(fg.LinkUri);

            if (fg.Type == FeatureTypes.Category)
                return fg.CategoryID >= 0;

            return false;
        }
        public void OpenFeatureGameLink(FeatureGameViewModel fgVM)
        {
            // Checked again because this public method can be called directly, bypassing the
            // command's CanExecute.
            if (!CanOpenFeatureGameLink(fgVM))
                return;

            FeatureGame fg = fgVM.FeatureGame;

            if (fg.Type == FeatureTypes.Url)
            {
                // OriginalString passes the link on as it was given, rather than in Uri's
                // normalized form.
                this.OpenIE(fg.LinkUri.OriginalString);
                return;
            }

            if(fg.Type == FeatureTypes.Game)
            {
                //Goto game details page.
                if (fg.Game != null)
                {
                    GoToDealsInner(fg.Game);
                }
                else
                {
                    UtilityHelper.PrintLog("[GameStore] Latest: FeatureGame.Type is Game, but the FeatureGame.Game property is null");
                }

                return;
            }

            if (fg.Type == FeatureTypes.Coupon)
            {
                string url = fg.LinkUri.OriginalString;
                try
                {
                    string auth = VMCoupon.CreateAuthenticationUrlParameter();
                    // The auth value is added as query parameter s, joined with & when the link
                    // already has a query and with ? otherwise. For example, a link ending in
                    // ?id=1 gets &s= followed by the value.
                    if (url.Contains("?"))
                        url = url + "&s=" + auth;
                    else
                        url = url + "?s=" + auth;
                    // Errors from building the parameter or from starting the process are logged
                    // and swallowed.
                    System.Diagnostics.Process.Start(url);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[Deals] [CouponViewDetail] failed, url:{0}\r\n{1}", url, ex));
                }
            }
            else if (fg.Type == FeatureTypes.Category)
            {
                // The ID is looked up among the parent's categories; an ID with no match does
                // nothing.
                Category category = _parent.Categories.FirstOrDefault(p => p.ID == fg.CategoryID);
                if (category != null)
                {
                    GameStoreController.NavigateToView(new VMLatestGames(category));
                }
            }
        }

        #endregion [OpenFeatureGameLinkCommand]

        #region [OpenAdCommand]
        private RelayCommand<Promotion> _openAdCommand;
        public ICommand OpenAdCommand
        {
            get
            {
                return _openAdCommand ?? (_openAdCommand = new RelayCommand<Promotion>(OpenAd, CanOpenAd));                
            }
        } 
        
        /// <summary>
        /// A GameCategory ad needs a category ID of 0 or more; every other type needs an absolute
        /// http or https link.
        /// </summary>
        public bool CanOpenAd(Promotion ad)
        {
            if (ad == null)
                return false;

            if (ad.PromotionType == PromotionTypes.GameCategory)
                return ad.CategoryID >= 0;

            return IsWebUri(ad.LinkUrl);
        }

        public void OpenAd(Promotion ad)
        {
            if (!CanOpenAd(ad))
                return;

            if (ad.PromotionType == PromotionTypes.GameCategory)
            {
                // The ID is looked up among the parent's categories; with no match, nothing opens,
                // and the method returns in either case.
                Category c = _parent.Categories.FirstOrDefault(p => p.ID == ad.CategoryID);
                if (c != null)
                {
                    GameStoreController.NavigateToView(new VMLatestGames(c));
                }
                return;
            }

            // Every remaining ad type passed the web-link check in CanOpenAd, so LinkUrl is an
            // absolute http or https URI here.
            string url = ad.LinkUrl.OriginalString;

            if (ad.PromotionType == PromotionTypes.Coupon)
            {
                try
                {
                    string auth = VMCoupon.CreateAuthenticationUrlParameter();
                    if (url.Contains("?"))
                        url = url + "&s=" + auth;
                    else
                        url = url + "?s=" + auth;
                    System.Diagnostics.Process.Start(url);
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog(string.Format("[Deals] [CouponViewDetail] failed, url:{0}\r\n{1}", url, ex));
                }                

                return;
            }

            if (ad.PromotionType == PromotionTypes.AdNeedAccount)
            {
                // Without a signed-in user who has an email address, the link opens unchanged.
                IxtelinUser user = Ixtelin.Emily.Common.Singleton<MainStorage>.Instance.CurrentUser;
                if (user != null && !string.IsNullOrEmpty(user.EMailAddress))
                {
                    // The email is UTF-8 encoded, then Base64 encoded, then escaped so that
                    // characters such as +, / and = survive in the query.
                    string account = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(user.EMailAddress));
                    string user_exist = string.Format("account={0}", Uri.EscapeDataString(account));

                    if (url.Contains('?'))
                    {
                        // A link ending in ? gets account= appended directly. A link with a query
                        // already gets &account=, and one without any ? gets ?account=.
                        if (url.LastIndexOf('?') == url.Length - 1)
                            url = url + user_exist;
                        else
                            url = url + string.Format("&{0}", user_exist);
                    }
                    else
                        url = url + string.Format("?{0}", user_exist);
                }
            }

            // Ads of other types, and AdNeedAccount links after the account step, are opened here.
            OpenIE(url);
        }
        #endregion [OpenAdCommand]

        /// <summary>
        /// Besides the base refresh, this also invalidates the best deal of the single Game
        /// thumbnail.
        /// </summary>
        public override void RefreshLanguage()
        {
            base.RefreshLanguage();

            GameThumbnailViewModel gtvm = _game;
            if (gtvm != null && gtvm.Game.BestDeal != null)
                gtvm.Game.BestDeal.InvalidateProperty();
        }

        /// <summary>
        /// IsLoadingFeatureGames is set for the duration of the request. The finally block clears
        /// it even when the catch returns, so a failed load leaves FeatureGames unchanged and the
        /// flag off.
        /// </summary>
        private async void LoadFeatureGames()
        {
            IGameStoreClientEx client = new GameStoreClientEx(ServiceLocator.AccountService);
            IsLoadingFeatureGames = true;
            IEnumerable<FeatureGame> featureGames;

            try
            {
                IGameStoreResponse<IEnumerable<FeatureGame>> response = await client.GetFeatureGamesAsync();
                if (response.Status != GameStoreResponseStatuses.Success)
                    throw new Exception(string.Format("[GetFeatureGamesAsync] failed, status: [{0}]", response.Status));

                featureGames = response.Data;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[LoadFeatureGames] failed: {0}", ex));
                return;
            }            
            finally
            {
                IsLoadingFeatureGames = false;
            }

            // A new collection replaces the old one as a whole, so bindings receive one property
            // change. A null payload gives an empty collection, and the parent then recomputes its
            // status.
            var featureGamesVMs = new ObservableCollection<FeatureGameViewModel>();
            if (featureGames != null)
            {
                foreach (FeatureGame featureGame in featureGames)
                {                    
                    featureGamesVMs.Add(new FeatureGameViewModel(featureGame));
                }
            }

            this.FeatureGames = featureGamesVMs;
            _parent.RefreshStatus();            
        }

        /// <summary>
        /// Works like LoadFeatureGames for promotions. The flag is on during the request and
        /// cleared in finally, and errors are logged before returning. On success the method
        /// replaces Ads and refreshes the parent's status.
        /// </summary>
        private async void LoadAds()
        {
            IGameStoreClientEx client = new GameStoreClientEx(ServiceLocator.AccountService);
            IsLoadingAds = true;
            IEnumerable<Promotion> ads;

            try
            {
                IGameStoreResponse<IEnumerable<Promotion>> response = await client.GetPromotionsAsync();
                if (response.Status != GameStoreResponseStatuses.Success)
                    throw new Exception(string.Format("[GetPromotionsAsync] failed, status: [{0}]", response.Status));

                ads = response.Data;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[LoadAds] failed: {0}", ex));
                return;
            }
            finally
            {
                IsLoadingAds = false;
            }

            var adsCopy = new ObservableCollection<Promotion>();
            if (ads != null)
            {
                foreach (Promotion ad in ads)
                {
                    adsCopy.Add(ad);
                }
            }

            this.Ads = adsCopy;
            _parent.RefreshStatus();            
        }

        /// <summary>
        /// Accepts only absolute URIs with the http or https scheme; null, relative URIs and other
        /// schemes such as file or mailto are rejected.
        /// </summary>
        private static bool IsWebUri(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Launches the URL through Process.Start; any failure is logged and swallowed so the
        /// caller carries on.
        /// </summary>
        private void OpenIE(string url)
        {
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch(Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] open IE failed, message: {0}", ex));
            }
        }
    }
}
