/*
 * Backs a price-comparison view for one store game. It loads the game either by ID through a new
 * store client or from an already transformed GameEx, then fills the inherited Deals list, the
 * Coupons collection, the server time, the wishlist flag and, when it is missing, the Metacritic
 * data. Load progress and failure are exposed through bound properties, and exceptions from store
 * calls are caught and logged. The owned-game, owned-page, mark and giveaway commands each block
 * re-entry with an IsDuring flag set around their work. Handlers on the not-installed-game service
 * and a language message keep the shown game current until Cleanup unregisters them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ninject;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.Games;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Games;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Game, Deals, server, IsShowErrMessage, BestDealPropertyName and SetLoadingNext are inherited
    /// members that this class reads and drives.
    /// </summary>
    public class VMComparePrices : BaseVMComparePrice
    {
        #region Properties

        /// <summary>
        /// Each name constant is the string passed to RaisePropertyChanged, so bindings and
        /// notifications refer to the same name.
        /// </summary>
        public const string IsGameLoadingPropertyName = "IsGameLoading";
        private bool _isGameLoading = false;

        public const string IsGameLoadFailedPropertyName = "IsGameLoadFailed";
        private bool _isGameLoadFailed = false;

        public const string IsShowGameComparePricePropertyName = "IsShowGameComparePrice";
        /// <summary>
        /// Set to false when an ID load starts, and set to true once the game is available, whether
        /// it was fetched or passed in.
        /// </summary>
        private bool _isShowGameComparePrice = false;

        public const string ErrorKeyPropertyName = "ErrorKey";
        /// <summary>
        /// Only meaningful while IsGameLoadFailed is true, because neither Initlize overload clears
        /// it when a later load succeeds.
        /// </summary>
        private string _errorKey;

        public const string CurrentServerTimePropertyName = "CurrentServerTime";
        /// <summary>
        /// Stays null until a server time call returns a response that HandleResponse does not
        /// reject.
        /// </summary>
        private DateTime? currentServerTime = null;

        public const string CanNavigateToDetailPropertyName = "CanNavigateToDetail";
        /// <summary>
        /// Stored by Initlize so that a language change can reload with the same navigation
        /// setting.
        /// </summary>
        private bool canNavigateToDetail;

        public const string CouponsPropertyName = "Coupons";
        /// <summary>
        /// This instance is never replaced and is refilled in place, so a view bound to Coupons
        /// keeps seeing the same collection.
        /// </summary>
        private ObservableCollection<Coupon> _coupons = new ObservableCollection<Coupon>();

        private RelayCommand<Coupon> _couponViewDetailCommand;
        /// <summary>
        /// Created lazily in its getter, like _viewGiveawayDashboardCommand; the other commands are
        /// built in the constructor.
        /// </summary>
        private RelayCommand seeMoreLiveTheseCommand;

        public const string IsDuringOpenOwnedGamePropertyName = "IsDuringOpenOwnedGame";
        /// <summary>
        /// Each IsDuring flag is true only while its command body runs, and the matching CanExecute
        /// returns false during that time.
        /// </summary>
        private bool _isDuringOpenOwnedGame = false;
        private RelayCommand _openOwnedGameCommand;

        public const string IsDuringGoOwnedPagePropertyName = "IsDuringGoOwnedPage";
        private bool _isDuringGoOwnedPage = false;
        private RelayCommand _goOwnedPageCommand;

        public const string IsDuringSetGameMarkPropertyName = "IsDuringSetGameMark";
        private bool _isDuringSetGameMark = false;
        private RelayCommand<SetGameMarkCommandParameter> _setGameMarkCommand;

        public const string IsDuringViewGiveawayDashboardPropertyName = "IsDuringViewGiveawayDashboard";
        private bool _isDuringViewGiveawayDashboard = false;
        private RelayCommand<Deal> _viewGiveawayDashboardCommand;

        #endregion Properties

        #region Constructors

        public VMComparePrices(IGameStoreClientEx server)
            : base(server)
        {
            // CanExecute for these commands reads the IsDuring flags, so every change to a flag
            // must be followed by RaiseCanExecuteChanged.
            _couponViewDetailCommand = new RelayCommand<Coupon>(CouponViewDetail, CanCouponViewDetail);
            _openOwnedGameCommand = new RelayCommand(OpenOwnedGame, CanOpenOwnedGame);
            _setGameMarkCommand = new RelayCommand<SetGameMarkCommandParameter>(SetGameMark, CanSetGameMark);
            _goOwnedPageCommand = new RelayCommand(GoOwnedPage, CanGoOwnedPage);

            // This client is used for the coupon, server time and wishlist calls in
            // Initlize(GameEx).
            this.server = server;
            // A language message reloads the current game with offlineAlert false. Game is
            // invalidated first so its bindings re-evaluate.
            Messenger.Default.Register<NotificationMessage<Model.System.LanguageType>>(this, lang =>
            {
                InvalidateProperty(GamePropertyName);
                Initlize(Game, this.CanNavigateToDetail, false);
            });


            var nisService = NotInstalledGameService.Default;
            // These handlers update the shown game's owned flags when games enter or leave the
            // not-installed list. Cleanup removes the same delegates.
            nisService.AddWeakNotInstalledGamesAddedHandler(UninstalledGameService_UninstalledGamesAdded);
            nisService.AddWeakNotInstalledGamesRemovedHandler(UninstalledGameService_UninstalledGamesRemoved);
            
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Sets and gets the IsGameLoading property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsGameLoading
        {
            get
            {
                return _isGameLoading;
            }

            set
            {
                // An equal value returns early, so no PropertyChanged is raised; the other simple
                // setters follow the same rule.
                if (_isGameLoading == value)
                {
                    return;
                }

                _isGameLoading = value;

                RaisePropertyChanged(IsGameLoadingPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the IsGameLoadFailed property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsGameLoadFailed
        {
            get
            {
                return _isGameLoadFailed;
            }

            set
            {
                if (_isGameLoadFailed == value)
                {
                    return;
                }

                _isGameLoadFailed = value;

                RaisePropertyChanged(IsGameLoadFailedPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the IsShowGameComparePrice property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsShowGameComparePrice
        {
            get
            {
                return _isShowGameComparePrice;
            }

            set
            {
                if (_isShowGameComparePrice == value)
                {
                    return;
                }

                _isShowGameComparePrice = value;

                RaisePropertyChanged(IsShowGameComparePricePropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the ErrorKey property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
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

        #endregion Public Properties

        /// <summary>
        /// Undoes every registration made in the constructor; without it, later language messages
        /// and service events would still reach this instance.
        /// </summary>
        public override void Cleanup()
        {
            // Clear references to this view model
            var nisService = NotInstalledGameService.Default;
            nisService.RemoveWeakNotInstalledGamesAddedHandler(UninstalledGameService_UninstalledGamesAdded);
            nisService.RemoveWeakNotInstalledGamesRemovedHandler(UninstalledGameService_UninstalledGamesRemoved);

            Messenger.Default.Unregister(this);
            base.Cleanup();
        }

        /// <summary>
        /// Fetches the game by ID with a fresh GameStoreClientEx. Being offline, an exception, a
        /// non-success status or null data each end with ErrorKey set and IsGameLoadFailed true. On
        /// success it hands the transformed game to the other overload with canNavigateToDetail
        /// true. As an async void method it cannot be awaited by callers.
        /// </summary>
        public async void Initlize(int id)
        {
            IsGameLoadFailed = false;
            IsShowGameComparePrice = false;

            // Offline counts as a failure with the generic Failed key, and no request is made.
            if (GameStoreController.CheckIsOffline(false))
            {
                ErrorKey = GameStoreController.GetErrorMessageKey(GameStoreResponseStatuses.Failed);
                IsGameLoadFailed = true;
                return;
            }

            var client = new GameStoreClientEx(ServiceLocator.AccountService);
            // This default is only read if the call returns; the exception path returns from the
            // catch first.
            IGameStoreResponse<Game> response = new GameStoreResponse<Game>();

            IsGameLoading = true;
            try
            {
                response = await client.GetGame(id);
            }
            catch (Exception ex)
            {
                ErrorKey = GameStoreController.GetErrorMessageKey(GameStoreResponseStatuses.Failed);
                IsGameLoadFailed = true;
                UtilityHelper.PrintLog(string.Format("[VMComparePrice] [Initlize] client.GetGame failed.\r\n{0}", ex), exceptionLog: true);
                return;
            }
            finally
            {
                // Runs on both the success path and the catch's early return, so the loading flag
                // is always cleared.
                IsGameLoading = false;
            }

            // A Success status with null Data still counts as a failure; the error key is derived
            // from the actual status.
            if (response.Status != GameStoreResponseStatuses.Success || response.Data == null)
            {
                ErrorKey = GameStoreController.GetErrorMessageKey(response.Status);
                IsGameLoadFailed = true;
                UtilityHelper.PrintLog(string.Format("[VMComparePrice] [Initlize] client.GetGame failed, status:{0}", response.Status), exceptionLog: true);
                return;
            }

            IsShowGameComparePrice = true;

            var game = GameStoreController.Transform(response.Data, true);
            Initlize(game, true, false);
        }

        /// <summary>
        /// Shows the compare view and sets Game at once, then, unless offline, loads step by step:
        /// Metacritic, deals from the source game, coupons, server time and the wishlist flag. When
        /// offline it returns after setting Game, leaving Deals, Coupons and the other data as they
        /// were.
        /// </summary>
        public async void Initlize(GameEx source, bool canNavigateToDetail = true, bool offlineAlert = true)
        {
            IsGameLoading = false;
            IsGameLoadFailed = false;
            IsShowGameComparePrice = true;

            CanNavigateToDetail = canNavigateToDetail;
            Game = source;

            if (GameStoreController.CheckIsOffline(offlineAlert))
            {
                return;
            }

            IsShowErrMessage = false;
            // Paired with the SetLoadingNext(false, false, 3000) call at the end, which runs only
            // after all the awaited steps finish.
            SetLoadingNext(true, true, 3000);
            // InitMetacritic is async void and not awaited, so its request runs alongside the
            // steps that follow.
            InitMetacritic();
            // Cleared before the delay so deals from a previous game disappear at once.
            Deals.Clear();

            //网络延迟，数据可能请求返回后status变成failure，导致crash，在此延迟200ms读取数据
            await Task.Delay(200);
            // With null Deals the list stays empty. BestDeal is raised in both cases so the bound
            // best deal reflects the new list.
            if (Game.SourceGame.Deals != null)
            {
                foreach (var dealEx in GameStoreController.TransformDeals(Game.SourceGame.Deals))
                {
                    Deals.Add(dealEx);
                }
            }
            RaisePropertyChanged(BestDealPropertyName);

            // If the call throws, this default object is marked Failed, so the check below skips
            // it.
            IGameStoreResponse<IEnumerable<Coupon>> couponsResponse = new GameStoreResponse<IEnumerable<Coupon>>();
            try
            {
                couponsResponse = await server.GetGameCoupons(Game.SourceGame.ID);
            }
            catch (Exception ex)
            {
                couponsResponse.Description = ex.ToString();
                couponsResponse.Status = GameStoreResponseStatuses.Failed;
                UtilityHelper.PrintLog(string.Format("[Deals] [GameDetail] [GetGameCoupons] failed.\r\n{0}", ex), exceptionLog: true);
            }
            // Coupons are replaced only on a successful response with data; otherwise the previous
            // coupons stay in the collection.
            if (couponsResponse.Status == GameStoreResponseStatuses.Success && couponsResponse.Data != null)
            {
                _coupons.Clear();
                foreach (var coupon in couponsResponse.Data)
                {
                    _coupons.Add(coupon);
                }
            }

            #region ServerTime
            try
            {
                // CurrentServerTime is updated only when HandleResponse returns false; otherwise
                // it keeps its prior value.
                var serverTime = await server.UpdateServerTimeAsync(true);
                if (!GameStoreController.HandleResponse(serverTime, "UpdateServerTime失败", false))
                {
                    CurrentServerTime = serverTime.Data;
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[Deals] [ComparePrice] [UpdateServerTimeAsync] failed.\r\n{0}", ex), exceptionLog: true);
            }
            #endregion

            #region IsWish

            // Same pattern as coupons: a thrown call becomes a Failed response, and IsInWishlist
            // is written only when HandleResponse returns false.
            IGameStoreResponse<bool> inWish = new GameStoreResponse<bool>();
            try
            {
                inWish = await server.IsWishAsync(Game.SourceGame.ID);
            }
            catch (Exception ex)
            {
                inWish.Description = ex.ToString();
                inWish.Status = GameStoreResponseStatuses.Failed;
                UtilityHelper.PrintLog(string.Format("[Deals] [ComparePrice] [IsWishAsync] failed.\r\n{0}", ex), exceptionLog: true);
            }
            if (!GameStoreController.HandleResponse(inWish, "IsWish失败", false))
            {
                Game.IsInWishlist = inWish.Data;
            }
            #endregion

            SetLoadingNext(false, false, 3000);
        }

        /// <summary>
        /// Requests Metacritic data only when the source game has none, so a game object that
        /// already holds it is not fetched again. The result is written straight into SourceGame
        /// and no change notification is raised here. It uses ViewModelLocator.GameStoreClientEx
        /// rather than the server field.
        /// </summary>
        private async void InitMetacritic()
        {
            var client = ViewModelLocator.GameStoreClientEx;

            //加载 metacritic 信心
            if (Game.SourceGame.Metacritic == null)
            {
                IGameStoreResponse<Metacritic> metacritic = new GameStoreResponse<Metacritic>();
                try
                {
                    metacritic = await client.GetMetascritic(Game.SourceGame.ID);
                }
                catch (Exception ex)
                {
                    metacritic.Description = ex.ToString();
                    metacritic.Status = GameStoreResponseStatuses.Failed;
                    UtilityHelper.PrintLog(string.Format("[Deals] [ComparePrice] [InitMetacritic] GetMetascritic.\r\n{0}", ex), exceptionLog: true);
                }

                if (metacritic.Data != null && metacritic.Status == GameStoreResponseStatuses.Success)
                {
                    Game.SourceGame.Metacritic = metacritic.Data;
                }
            }
        }

        public DateTime? CurrentServerTime
        {
            get
            {
                return currentServerTime;
            }
            set
            {
                if (currentServerTime == value)
                {
                    return;
                }
                // Unlike the other setters, this one raises PropertyChanging before the field is
                // written.
                this.RaisePropertyChanging(CurrentServerTimePropertyName);
                currentServerTime = value;
                this.RaisePropertyChanged(CurrentServerTimePropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the CanNavigateToDetail property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool CanNavigateToDetail
        {
            get
            {
                return canNavigateToDetail;
            }
            set
            {
                if (canNavigateToDetail == value)
                {
                    return;
                }
                this.RaisePropertyChanging(CanNavigateToDetailPropertyName);
                canNavigateToDetail = value;
                this.RaisePropertyChanged(CanNavigateToDetailPropertyName);
            }
        }

        /// <summary>
        /// Read-only; Initlize(GameEx) fills the collection.
        /// </summary>
        public ObservableCollection<Coupon> Coupons
        {
            get { return _coupons; }
        }

        public ICommand CouponViewDetailCommand
        {
            get { return _couponViewDetailCommand; }
        }

        /// <summary>
        /// Rechecks CanCouponViewDetail because Execute can be called without CanExecute. The
        /// authentication parameter is appended as s, joined with &amp; when the URL already has a
        /// query and with ? otherwise; for example, shop/item?id=5 becomes shop/item?id=5&amp;s=
        /// followed by the parameter. Process.Start opens the result with the system's handler, and
        /// any failure, including one while building the parameter, is only logged.
        /// </summary>
        private void CouponViewDetail(Coupon e)
        {
            if (!CanCouponViewDetail(e))
            {
                return;
            }
            string url = null;
            try
            {
                string authenticationParameter = VMCoupon.CreateAuthenticationUrlParameter();

                url = e.SourceUrl;
                if (url.Contains("?"))
                {
                    url = url + "&s=" + authenticationParameter;
                }
                else
                {
                    url = url + "?s=" + authenticationParameter;
                }
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[Deals] [CouponViewDetail] failed, url:{0}\r\n{1}", e.SourceUrl, ex), exceptionLog: true);
            }
        }

        /// <summary>
        /// A null coupon or an empty SourceUrl disables the command.
        /// </summary>
        private bool CanCouponViewDetail(Coupon e)
        {
            return e != null && !string.IsNullOrEmpty(e.SourceUrl);
        }

        public RelayCommand SeeMoreLiveTheseCommand
        {
            get
            {
                return seeMoreLiveTheseCommand ?? (seeMoreLiveTheseCommand = new RelayCommand(ExecuteSeeMoreLiveTheseCommand, CanExecuteSeeMoreLiveTheseCommand));
            }
        }

        /// <summary>
        /// Builds the recommendation view model with a client resolved from the Ninject kernel and
        /// the current game's ID.
        /// </summary>
        private void ExecuteSeeMoreLiveTheseCommand()
        {
            GameStoreController.NavigateToView(new VMRecommendedMoreGames(KernelLoader.Kernel.Get<IGameStoreClientEx>(),
                Game.SourceGame.ID));
        }

        /// <summary>
        /// Disabled until a game with a source game is set.
        /// </summary>
        private bool CanExecuteSeeMoreLiveTheseCommand()
        {
            return Game != null && Game.SourceGame != null;
        }

        public bool IsDuringOpenOwnedGame
        {
            get
            {
                return _isDuringOpenOwnedGame;
            }
        }

        public ICommand OpenOwnedGameCommand
        {
            get
            {
                return _openOwnedGameCommand;
            }
        }

        /// <summary>
        /// Checks sources in a fixed order. A not-installed entry found by ID opens its detail
        /// dialog. Otherwise a game found by name through the scanner opens in the game box.
        /// Otherwise the game is added to the local owned list before its dialog opens. The work is
        /// synchronous, so the IsDuring flag is true only while this call runs.
        /// </summary>
        private void OpenOwnedGame()
        {
            try
            {
                SetIsDuringOpenOwnedGame(true);
                Game game = Game.SourceGame;
                Game remoteGame = NotInstalledGameService.Default.GetNotInstalledGame(game.ID);
                if (remoteGame != null)
                {
                    VMRemoteGameDetail vmGame = new VMRemoteGameDetail(remoteGame);
                    ViewModelLocator.MainWindowVM.ShowModalWindow(vmGame);
                }
                else 
                {
                    if (IxtelinGameScanner.Instance.IsGameExist(game.Name))
                    {
                        // 已经安装的游戏。
                        VMGameBox vmGameBox = DataRepository.Default["GameBoxVM"] as VMGameBox;
                        // The game box is looked up by key and used only if that entry is a
                        // VMGameBox.
                        if (vmGameBox != null)
                            vmGameBox.ShowGameDetails(game.Name);
                    }
                    else
                    {
                        // 未安装且不在 NotInstalledGameService 中的游戏。
                        NotInstalledGameService.Default.AddOwnedGameOnLocal(game);
                        VMRemoteGameDetail vmGame = new VMRemoteGameDetail(game);
                        ViewModelLocator.MainWindowVM.ShowModalWindow(vmGame);
                    }   
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMComparePrices] OpenOwnedGame failed.\r\n{0}", ex), exceptionLog: true);
            }
            finally
            {
                SetIsDuringOpenOwnedGame(false);
            }
        }

        /// <summary>
        /// Checks only the IsDuring flag; this command takes no parameter.
        /// </summary>
        private bool CanOpenOwnedGame()
        {
            return !_isDuringOpenOwnedGame;
        }

        /// <summary>
        /// IsDuringOpenOwnedGame has only a getter, so this is the only place the flag changes;
        /// CanExecute and the property are refreshed together.
        /// </summary>
        private void SetIsDuringOpenOwnedGame(bool isDuring)
        {
            _isDuringOpenOwnedGame = isDuring;
            RaiseOpenOwnedGameCanExecuteChanged();
            RaisePropertyChanged(IsDuringOpenOwnedGamePropertyName);
        }

        private void RaiseOpenOwnedGameCanExecuteChanged()
        {
            // The command field is checked for null before RaiseCanExecuteChanged is called; the
            // other Raise helpers do the same.
            if (_openOwnedGameCommand != null)
            {
                _openOwnedGameCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsDuringGoOwnedPage
        {
            get
            {
                return _isDuringGoOwnedPage;
            }
        }

        public ICommand GoOwnedPageCommand
        {
            get
            {
                return _goOwnedPageCommand;
            }
        }

        /// <summary>
        /// Opens the not-interested store view; any navigation error is logged and the flag is
        /// cleared in finally.
        /// </summary>
        private void GoOwnedPage()
        {
            try
            {
                SetIsDuringGoOwnedPage(true);
                GameStoreController.NavigateToView(ViewModelLocator.GameStoreNotInterestedVM);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMComparePrices] GoOwnedPage failed.\r\n{0}", ex), exceptionLog: true);
            }
            finally
            {
                SetIsDuringGoOwnedPage(false);
            }
        }

        /// <summary>
        /// Like CanOpenOwnedGame, enabled whenever no navigation is running.
        /// </summary>
        private bool CanGoOwnedPage()
        {
            return !_isDuringGoOwnedPage;
        }

        private void SetIsDuringGoOwnedPage(bool isDuring)
        {
            _isDuringGoOwnedPage = isDuring;
            RaiseGoOwnedPageCanExecuteChanged();
            RaisePropertyChanged(IsDuringGoOwnedPagePropertyName);
        }

        private void RaiseGoOwnedPageCanExecuteChanged()
        {
            if (_goOwnedPageCommand != null)
            {
                _goOwnedPageCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsDuringSetGameMark
        {
            get
            {
                return _isDuringSetGameMark;
            }
        }

        public ICommand SetGameMarkCommand
        {
            get
            {
                return _setGameMarkCommand;
            }
        }

        /// <summary>
        /// The flag stays true across the await, so the command remains disabled until the server
        /// call ends. The server is sent liked as !IsNotLike, along with IsOwned. Local flags and
        /// the not-installed list change only if the call does not throw. For example, IsNotLike
        /// true and IsOwned false sends (ID, false, false), clears both interest flags and both
        /// owned flags, and removes the game from the list if it is there.
        /// </summary>
        private async void SetGameMark(SetGameMarkCommandParameter e)
        {
            try
            {
                SetIsDuringSetGameMark(true);
                Game game = Game.SourceGame;
                await KernelLoader.Kernel.Get<IGameStoreClientEx>().SetGameMarkAsync(game.ID, !e.IsNotLike, e.IsOwned);
                game.IsUserInterested = game.IsInterested = !e.IsNotLike;
                game.IsUserOwned = game.IsAlreadyOwn = e.IsOwned;
                NotInstalledGameService nis = NotInstalledGameService.Default;
                Game remoteGame = nis.GetNotInstalledGame(game.ID);
                // Only two transitions touch the service: newly owned and not listed adds the
                // game, and no longer owned but listed removes the listed copy. Other combinations
                // leave the list unchanged.
                if (remoteGame == null && e.IsOwned)
                {
                    nis.AddOwnedGameOnLocal(game);
                }

                else if (remoteGame != null && !e.IsOwned)
                {
                    nis.RemoveOwnedGameOnLocal(remoteGame);
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMComparePrices] SetGameMark failed.\r\n{0}", ex), exceptionLog: true);
            }
            finally
            {
                SetIsDuringSetGameMark(false);
            }
        }

        /// <summary>
        /// The parameter is ignored; only the running flag decides.
        /// </summary>
        private bool CanSetGameMark(SetGameMarkCommandParameter e)
        {
            return !_isDuringSetGameMark;
        }

        private void SetIsDuringSetGameMark(bool isDuring)
        {
            _isDuringSetGameMark = isDuring;
            RaiseSetGameMarkCanExecuteChanged();
            RaisePropertyChanged(IsDuringSetGameMarkPropertyName);
        }

        private void RaiseSetGameMarkCanExecuteChanged()
        {
            if (_setGameMarkCommand != null)
            {
                _setGameMarkCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsDuringViewGiveawayDashboard
        {
            get
            {
                return _isDuringViewGiveawayDashboard;
            }
        }

        public ICommand ViewGiveawayDashboardCommand
        {
            get
            {
                if (_viewGiveawayDashboardCommand == null)
                {
                    _viewGiveawayDashboardCommand = new RelayCommand<Deal>(ViewGiveawayDashboard, CanViewGiveawayDashboard);
                }
                return _viewGiveawayDashboardCommand;
            }
        }

        /// <summary>
        /// Navigates to a giveaway view built from the deal's GiveawayUrl; errors are logged and
        /// the flag is reset in finally.
        /// </summary>
        private void ViewGiveawayDashboard(Deal deal)
        {
            try
            {
                SetIsDuringViewGiveawayDashboard(true);
                GameStoreController.NavigateToView(new VMGiveAway(deal.GiveawayUrl));
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMAllPromotions] ViewGiveawaayDashboard failed.\r\n{0}", ex), exceptionLog: true);
            }
            finally
            {
                SetIsDuringViewGiveawayDashboard(false);
            }
        }

        /// <summary>
        /// A null deal, or a navigation already in progress, disables the command.
        /// </summary>
        private bool CanViewGiveawayDashboard(Deal deal)
        {
            return !_isDuringViewGiveawayDashboard && deal != null;
        }

        /// <summary>
        /// Like the other Set helpers, this writes the flag and then refreshes CanExecute and
        /// IsDuringViewGiveawayDashboard.
        /// </summary>
        private void SetIsDuringViewGiveawayDashboard(bool isDuring)
        {
            _isDuringViewGiveawayDashboard = isDuring;
            RaiseViewGiveawayDashboardCanExecuteChanged();
            RaisePropertyChanged(IsDuringViewGiveawayDashboardPropertyName);
        }

        private void RaiseViewGiveawayDashboardCanExecuteChanged()
        {
            if (_viewGiveawayDashboardCommand != null)
            {
                _viewGiveawayDashboardCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Clears both owned flags when any removed game has the shown game's ID; the loop stops at
        /// the first match.
        /// </summary>
        private void UninstalledGameService_UninstalledGamesRemoved(object sender, NotInstalledGamesArgs e)
        {
            Game game = Game.SourceGame;
            foreach (Game item in e.Games)
            {
                if (item.ID == game.ID)
                {
                    game.IsUserOwned = false;
                    game.IsAlreadyOwn = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of the removed handler: a matching ID sets both owned flags to true.
        /// </summary>
        private void UninstalledGameService_UninstalledGamesAdded(object sender, NotInstalledGamesArgs e)
        {
            Game game = Game.SourceGame;
            foreach (Game item in e.Games)
            {
                if (item.ID == game.ID)
                {
                    game.IsUserOwned = true;
                    game.IsAlreadyOwn = true;
                    break;
                }
            }
        }
    }


}
