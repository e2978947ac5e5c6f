/*
 * Backs the all-promotions page. It keeps an AllPromotionSource that loads promotions for the
 * chosen PromotionFilters value, a filter list built from every member of that enum, a search key
 * and a spelling-suggestion source. Refresh re-applies the selected filter and reloads; Search
 * hands the key to a new VMAllGames view; ViewDetail opens either a coupon web page or a price
 * view, depending on the promotion and game type. GetCode may first show a security dialog, then
 * fetches a coupon code asynchronously while IsGettingOldCode blocks repeat requests, and finally
 * shows the code in a modal window. The giveaway command disables itself through a flag while it
 * navigates.
 */
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.WPF.Library.MVVM.Command;
using System.Windows.Input;
using Ixtelin.Evnelia.ViewModel.Commons;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.ViewModel.VR;


namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class VMAllPromotions : BaseViewModel
    {
        #region property

        public const string CurrentServerTimePropertyName = "CurrentServerTime";
        private DateTime _currentServerTime = DateTime.MinValue;
        public DateTime CurrentServerTime
        {
            get
            {
                return _currentServerTime;
            }
            set
            {
                if (_currentServerTime == value)
                {
                    return;
                }
                _currentServerTime = value;
                RaisePropertyChanged(CurrentServerTimePropertyName);
            }
        }
        /// <summary>
        /// The <see cref="Promotions" /> property's name.
        /// </summary>
        public const string PromotionsPropertyName = "Promotions";
        /// <summary>
        /// Created once in the constructor with this view model passed in. Refresh works on this
        /// field, so a source assigned through the setter is the one that gets reset later.
        /// </summary>
        private AllPromotionSource _promotions;
        /// <summary>
        /// Sets and gets the Promotions property.
        /// </summary>
        public AllPromotionSource Promotions
        {
            get
            {
                return _promotions;
            }
            set
            {
                if (_promotions == value)
                {
                    return;
                }
                _promotions = value;
                RaisePropertyChanged(PromotionsPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Filters" /> property's name.
        /// </summary>
        public const string FiltersPropertyName = "Filters";
        /// <summary>
        /// Holds one EnumViewModel per PromotionFilters member in integer order, filled once in the
        /// constructor.
        /// </summary>
        private List<EnumViewModel> _filters;
        /// <summary>
        /// Sets and gets the Filters property.
        /// </summary>
        public List<EnumViewModel> Filters
        {
            get
            {
                return _filters;
            }
            set
            {
                if (_filters == value)
                {
                    return;
                }
                _filters = value;
                RaisePropertyChanged(FiltersPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="SelectedFilter" /> property's name.
        /// </summary>
        public const string SelectedFilterPropertyName = "SelectedFilter";
        /// <summary>
        /// Refresh casts its Value to PromotionFilters, so it must be non-null and wrap a
        /// PromotionFilters member whenever Refresh runs.
        /// </summary>
        private EnumViewModel _selectedFilter;
        /// <summary>
        /// Sets and gets the selectedFilter property.
        /// </summary>
        public EnumViewModel SelectedFilter
        {
            get
            {
                return _selectedFilter;
            }
            set
            {
                if (_selectedFilter == value)
                {
                    return;
                }
                _selectedFilter = value;
                RaisePropertyChanged(SelectedFilterPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="SpellingSuggestionSource" /> property's name.
        /// </summary>
        public const string SpellingSuggestionSourcePropertyName = "SpellingSuggestionSource";
        private GameSpellingSuggestionSource _spellingSuggestionSource;

        /// <summary>
        /// Has no setter: the instance is created once in the constructor and never replaced, so no
        /// change notification is needed.
        /// </summary>
        public GameSpellingSuggestionSource SpellingSuggestionSource
        {
            get
            {
                return _spellingSuggestionSource;
            }
        }

        /// <summary>
        /// The <see cref="SearchKey" /> property's name.
        /// </summary>
        public const string SearchKeyPropertyName = "SearchKey";
        private String _searchKey;
        /// <summary>
        /// Sets and gets the Search property.
        /// </summary>
        public String SearchKey
        {
            get
            {
                return _searchKey;
            }
            set
            {
                if (_searchKey == value)
                {
                    return;
                }
                _searchKey = value;
                RaisePropertyChanged(SearchKeyPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="IsGettingOldCode" /> property's name.
        ///用来判断老优惠券是否得到了券码，若正在获取中，则弹出的窗口中，将显示等页面
        /// </summary>
        public const string IsGettingOldCodePropertyName = "IsGettingOldCode";
        /// <summary>
        /// Set true by GetCodeInner just before it awaits GetCouponAsync, and reset in that
        /// method's finally block; GetCode returns immediately while it is true.
        /// </summary>
        private bool _isGettingOldCode = false;

        /// <summary>
        /// Sets and gets the IsGettingOldCode property.
        /// </summary>
        public bool IsGettingOldCode
        {
            get
            {
                return _isGettingOldCode;
            }
            set
            {
                if (_isGettingOldCode == value)
                {
                    return;
                }

                _isGettingOldCode = value;
                RaisePropertyChanged(IsGettingOldCodePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ErrorKey" /> property's name.
        /// </summary>
        public const string ErrorKeyPropertyName = "ErrorKey";
        private string _errorKey;
        public string ErrorKey
        {
            get
            {
                return _errorKey;
            }
            set
            {
                if (_errorKey == value)
                {
                    return;
                }
                _errorKey = value;
                RaisePropertyChanged(ErrorKeyPropertyName);
            }
        }

        public const string IsDuringViewGiveawayDashboardPropertyName = "IsDuringViewGiveawayDashboard";
        /// <summary>
        /// Changed only through SetIsDuringViewGiveawayDashboard, which raises both the property
        /// and the CanExecute notifications.
        /// </summary>
        private bool _isDuringViewGiveawayDashboard = false;

        public bool IsDuringViewGiveawayDashboard
        {
            get
            {
                return _isDuringViewGiveawayDashboard;
            }
        }

        #endregion

        #region command

        private RelayCommand _refreshCommand;
        private RelayCommand _searchCommand;
        private RelayCommand<GameEx> _viewDetailCommand;
        private RelayCommand<GameEx> _getCodeCommand;
        /// <summary>
        /// Unlike the four commands above, this one is created lazily on the first read of
        /// ViewGiveawayDashboardCommand.
        /// </summary>
        private RelayCommand<GameEx> _viewGiveawayDashboardCommand;

        #endregion

        #region ctor

        public VMAllPromotions()
        {
            this._refreshCommand = new RelayCommand(Refresh, CanRefresh);
            this._searchCommand = new RelayCommand(Search, CanSearch);
            this._viewDetailCommand = new RelayCommand<GameEx>(ViewDetail, CanViewDetail);
            this._getCodeCommand = new RelayCommand<GameEx>(GetCode, CanGetCode);         

            _filters = new List<EnumViewModel>();
            // The list is ordered by each member's integer value, so its order follows the enum
            // numbering.
            var query = from PromotionFilters p in Enum.GetValues(typeof(PromotionFilters)) orderby (int)p select new EnumViewModel(p);
            foreach (EnumViewModel evm in query)
            {
                _filters.Add(evm);
            }
            // The initial selection is the All filter, which matches the filter given to the
            // promotion source just below.
            _selectedFilter = query.First(p => (PromotionFilters)p.Value == PromotionFilters.All);

            // The source receives this view model, is set to All and is told to start loading
            // before the view first uses it.
            _promotions = new AllPromotionSource(this);
            _promotions.Filter = PromotionFilters.All;
            _promotions.ReadyToLoading();
            _spellingSuggestionSource = new GameSpellingSuggestionSource();
            _currentServerTime = DateTime.MinValue; 
        }

        #endregion

        #region ICommand
        
        /// <summary>
        /// Refresh
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return _refreshCommand; }
        }

        void Refresh()
        {
            // Applies the selected filter to the source before Reset and ReadyToLoading, the same
            // order the constructor uses for the first load. A null SelectedFilter would throw
            // here.
            _promotions.Filter = (PromotionFilters)_selectedFilter.Value;
            _promotions.Reset();
            _promotions.ReadyToLoading();
        }

        bool CanRefresh()
        {
            return true;
        }

        /// <summary>
        /// Search
        /// </summary>
        public ICommand SearchCommand
        {
            get { return _searchCommand; }
        }

        void Search()
        {
            // The key is copied first because SearchKey is cleared at the end of this method; both
            // the new view and the report receive the copy.
            string fixedSearchKey = _searchKey;
            // Navigation happens even for a null or empty key; only the big-data report below is
            // skipped in that case.
            GameStoreController.NavigateToView(new VMAllGames(new Ixtelin.Evnelia.Services.GameStore.GameStoreClientEx(ServiceLocator.AccountService), fixedSearchKey));
            try
            {
                // Any failure in the report is swallowed without logging, so SearchKey is still
                // cleared afterwards.
                Ixtelin.Evnelia.Model.BigData.Interfaces.IDealsDetectModule search = Services.BigData.DCSService.GetDetectModule<Ixtelin.Evnelia.Model.BigData.Interfaces.IDealsDetectModule>();
                if (search != null && !String.IsNullOrEmpty(fixedSearchKey))
                {
                    search.Search(fixedSearchKey);
                }
            }
            catch
            {
            }
            //清除
            SearchKey = string.Empty;
        }

        bool CanSearch()
        {
            return true;
        }
        

        public ICommand ViewDetailCommand
        {
            get { return _viewDetailCommand; }
        }

        void ViewDetail(GameEx gameEx)
        {
            if (gameEx == null)
            {
                return;
            }

            // Only the Coupon and Game promotion types lead anywhere; any other type does nothing.
            // SourceGame is dereferenced without a check.
            switch (gameEx.SourceGame.PromotionType)
            {
                case PromotionTypes.Coupon:
                    GoToNewCouponDetail(gameEx);
                    break;
                case PromotionTypes.Game:
                    GoToComparePrice(gameEx);
                    break;
            }
        }

        bool CanViewDetail(GameEx gameEx)
        {
            return gameEx != null;
        }
        private void GoToComparePrice(GameEx gameEx)
        {
            try
            {
                // When CheckIsOffline(true) returns true, the method ends before any view is
                // built.
                if (GameStoreController.CheckIsOffline(true)) return;

                // Bundle and plain-game views come from the Ninject kernel, while the Humble
                // Bundle detail is created directly; a game type other than these three does
                // nothing.
                if (gameEx.SourceGame.Type == GameTypes.Bundle)
                {
                    VMBundlePrices bundlePrices = KernelLoader.Kernel.Get<VMBundlePrices>();
                    bundlePrices.Initlize(gameEx);
                    GameStoreController.NavigateToView(bundlePrices);
                }
                else if (gameEx.SourceGame.Type == GameTypes.Game)
                {
                    VMComparePrices compare = KernelLoader.Kernel.Get<VMComparePrices>();
                    compare.Initlize(gameEx, true, true);
                    GameStoreController.NavigateToView(compare);

                    if (gameEx.SourceGame != null)
                    {
                        try
                        {
                            // Only the plain-game branch reports to the deals detect module. Its
                            // own catch logs a failure after navigation has already happened, so
                            // the outer catch never sees it.
                            Ixtelin.Evnelia.Model.BigData.Interfaces.IDealsDetectModule offerDD = Services.BigData.DCSService.GetDetectModule<Ixtelin.Evnelia.Model.BigData.Interfaces.IDealsDetectModule>();
                            offerDD.ComparePrice(gameEx.SourceGame.Name);
                        }
                        catch (Exception ex)
                        {
                            Ixtelin.Evnelia.Services.UtilityHelper.PrintLog(String.Format("[VMAllPromotions] GoToComparePrice collect bigdata failed.\r\n{0}", ex), null, true);
                        }
                    }
                }
                else if (gameEx.SourceGame.Type == GameTypes.HumbleBundle)
                {
                    VMHumbleBundleDetail humbble = new VMHumbleBundleDetail() { Game = gameEx.SourceGame };
                    GameStoreController.NavigateToView(humbble);
                    // ViewLoad(null) is called only after the view has been navigated to.
                    humbble.ViewLoad(null);
                }
            }
            catch (Exception ex)
            {
                Services.UtilityHelper.PrintLog(String.Format("[Deals] [VMAllPromotions] [GoToComparePrice] failed.\r\n{0}", ex), null, true);
            }
        }
        private void GoToNewCouponDetail(GameEx gameEx)
        {
            // A null or empty coupon address ends the method here without opening anything.
            string url = gameEx.SourceGame.PromotionCouponSourceUrl;
            if (String.IsNullOrEmpty(url))
                return;

            try
            {
                string param = VMCoupon.CreateAuthenticationUrlParameter();
                url = gameEx.SourceGame.PromotionCouponSourceUrl;
                // The authentication parameter is joined according to whether a query string
                // already exists. For example, an address ending in "/deal?id=5" gets "&s=" plus
                // the parameter, while one ending in "/deal" gets "?s=" plus the parameter.
                if (url.Contains("?"))
                {
                    url = url + "&s=" + param;
                }
                else
                {
                    url = url + "?s=" + param;
                }
                // Any failure, including one from CreateAuthenticationUrlParameter, is logged
                // together with the url as built so far.
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                Services.UtilityHelper.PrintLog(String.Format("[Deals] [VMAllPromotions] [GoToNewCouponDetail] failed, url:{0}\r\n{1}", url, ex), null, true);
            }
        }

        public ICommand GetCodeCommand
        {
            get { return _getCodeCommand; }
        }

        /// <summary>
        /// name：GetCode
        /// date：2014/8/18
        /// </summary>
        /// <param name="gameEx"></param>
        void GetCode(GameEx gameEx)
        {
            // Returns while an earlier fetch is still running, so repeated clicks cannot start a
            // second GetCouponAsync.
            if (_isGettingOldCode)
                return;
            // The CanExecute rule is checked again here because BestDeal is dereferenced right
            // below.
            if (!CanGetCode(gameEx))
                return;

            DealEx deal = gameEx.BestDeal;
            GameEx game = gameEx;
            // The security dialog appears only for a coupon that has not been grabbed and whose
            // type is NeedShareEmail; every other case, including an already grabbed coupon, goes
            // straight to GetCodeInner.
            if (!deal.HasGrabbedCoupon && game.SourceGame.PromotionOldCouponType == OldCouponTypes.NeedShareEmail)
            {
                VMCouponSecurity security = new VMCouponSecurity();
                security.Deal = deal;
                security.Game = gameEx;
                // Fetching continues in Security_CloseEvent after the modal closes, and only if
                // the user agreed.
                security.CloseEvent += Security_CloseEvent;
                ViewModelLocator.MainWindowVM.ShowModalWindow(security, true);
            }
            else
            {
                GetCodeInner(gameEx);
            }
        }

        bool CanGetCode(GameEx gameEx)
        {
            if (gameEx == null || gameEx.BestDeal == null)
            {
                return false;
            }
            return true;
        }

        void Security_CloseEvent(object sender, VMCouponSecurityCloseEventArgs e)
        {
            VMCouponSecurity security = sender as VMCouponSecurity;
            // The handler detaches itself first, so each dialog can start at most one fetch;
            // closing without agreement fetches nothing.
            security.CloseEvent -= Security_CloseEvent;
            if (e.IsAgree)
            {
                GetCodeInner(security.Game);
            }
        }

        /// <summary>
        /// For a coupon not yet grabbed, this fetches the code and stores it on both the DealEx and
        /// the game's matching Deal before showing it. An already grabbed coupon skips the request
        /// and goes straight to the modal with the stored code.
        /// </summary>
        async void GetCodeInner(GameEx gameEx)
        {
            DealEx deal = gameEx.BestDeal;
            GameEx game = gameEx;
            try
            {
                if (!deal.HasGrabbedCoupon)
                {
                    IsGettingOldCode = true;

                    Services.GameStore.IGameStoreClientEx client= ViewModelLocator.GameStoreClientEx;
                    // Created up front so that HandleResponse always receives a response, even
                    // when GetCouponAsync throws and the catch marks it as Exception.
                    IGameStoreResponse<CouponResult> response = new GameStoreResponse<CouponResult>();
                    try
                    {
                        response = await client.GetCouponAsync(game.SourceGame.PromotionOldCouponID);
                    }
                    catch (Exception ex)
                    {
                        response.Description = ex.ToString();
                        response.Status = GameStoreResponseStatuses.Exception;
                        Services.UtilityHelper.PrintLog(string.Format("[AllPromotions] [GetCodeInner] GetCouponAsync failed.\r\n{0}", ex), null, true);
                    }

                    // HandleResponse returning false is the success path here. A true result shows
                    // the tip dialog and returns; the finally block still clears IsGettingOldCode,
                    // and no code window is shown.
                    if (!GameStoreController.HandleResponse(response, "GrabCoupon Failed"))
                    {
                        deal.SourceDeal.CouponCode = response.Data.CouponCode;
                        deal.SourceDeal.RemainingCouponCount = response.Data.RemainingCouponCount;
                        deal.SourceDeal.CouponCloseTime = response.Data.CouponCloseTime;
                        deal.HasGrabbedCoupon = true;
                        // Only a remaining count of exactly 0 calls CheckSoldOut; for example, 1
                        // remaining leaves the deal as it is.
                        if (response.Data.RemainingCouponCount == 0)
                        {
                            deal.CheckSoldOut();
                        }
                        // The same values are copied onto the game's own Deal whose CouponID
                        // equals PromotionOldCouponID; a null Deals list or no match skips this
                        // step.
                        Deal matchDeal = game.SourceGame.Deals?.FirstOrDefault(p => p.CouponID == game.SourceGame.PromotionOldCouponID);
                        if (matchDeal != null)
                        {
                            matchDeal.CouponCode = deal.SourceDeal.CouponCode;
                            matchDeal.RemainingCouponCount = deal.SourceDeal.RemainingCouponCount;
                            matchDeal.CouponCloseTime = deal.SourceDeal.CouponCloseTime;
                        }
                    }
                    else
                    {
                        GameStoreController.ShowTipDialog("GameStore_GetCouponCodeFailed_normal", true);
                        return;
                    }
                }
            }
            finally
            {
                // Runs on success, on the failure return and on exceptions alike, so the waiting
                // state is always cleared.
                IsGettingOldCode = false;
            }

            // Reached after a successful fetch, and also when the coupon was already grabbed, in
            // which case the stored code is shown without a request.
            VMGetOldCoupon getOldCoupon = new VMGetOldCoupon();
            getOldCoupon.Code = deal.SourceDeal.CouponCode;
            getOldCoupon.Instruction = deal.SourceDeal.CouponInstruction;
            getOldCoupon.TotalCodeCount = deal.SourceDeal.TotalCouponCount;

            ViewModelLocator.MainWindowVM.ShowModalWindow(getOldCoupon,true);
        }

        #region ViewGiveawayDashboardCommand

        public ICommand ViewGiveawayDashboardCommand
        {
            get
            {
                // Created on first read; RaiseViewGiveawayDashboardCanExecuteChanged relies on
                // this field staying null until then.
                if (_viewGiveawayDashboardCommand == null)
                {
                    _viewGiveawayDashboardCommand = new RelayCommand<GameEx>(ViewGiveawayDashboard, CanViewGiveawayDashboard);
                }
                return _viewGiveawayDashboardCommand;
            }
        }

        private void ViewGiveawayDashboard(GameEx game)
        {
            try
            {
                // The flag is raised before navigation and cleared in finally, so the command
                // reports that it cannot execute only for the duration of the synchronous
                // NavigateToView call.
                SetIsDuringViewGiveawayDashboard(true);

                GameStoreController.NavigateToView(new VMGiveAway(game.SourceGame.GiveawayUrl));

            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(String.Format("[VMAllPromotions] ViewGiveawaayDashboard failed.\r\n{0}", ex), null, true);
            }
            finally
            {
                SetIsDuringViewGiveawayDashboard(false);
            }
        }
        private bool CanViewGiveawayDashboard(GameEx game)
        {
            // Both a navigation in progress and a null game disable the command.
            return !_isDuringViewGiveawayDashboard && game != null;
        }

        /// <summary>
        /// Make the ViewGiveawayDashboard command enable/disable.
        /// </summary>
        /// <param name="isDuring"></param>
        private void SetIsDuringViewGiveawayDashboard(bool isDuring)
        {
            _isDuringViewGiveawayDashboard = isDuring;

            //Raise event on execute enable/disable
            RaiseViewGiveawayDashboardCanExecuteChanged();

            //Display on view
            RaisePropertyChanged(IsDuringViewGiveawayDashboardPropertyName);
        }
        private void RaiseViewGiveawayDashboardCanExecuteChanged()
        {
            // The null check covers the case where the command property was never read, so there
            // is no command to notify yet.
            if (_viewGiveawayDashboardCommand != null)
            {
                _viewGiveawayDashboardCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion ViewGiveawayDashboardCommand

        #endregion ICommand
    }

}
