/*
 * Backs a paged, filterable list of store games: option lists for distributors, genres, types,
 * sorts and expiry views, plus search text, free-game and hide-owned flags. Constructors and
 * InitializeNecessary build every option list with all items selected. RefreshGameList and the
 * search command reset paging and call LoadGames, which advances CurrentPage, shows a loading
 * state, refreshes server time, turns the selections into enum filters and calls
 * server.GetGamesAsync. Each returned Game is converted with GameStoreController.Transform and
 * appended to Games. Search tips are copied into SearchResultSource in place, and a messenger
 * handler updates the price sort label when the exchange rate changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Ninject;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.Model;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.WPF.Library;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services.GameStore;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Paging state such as CurrentPage, pageSize, IsLoading and IsLoadingNext comes from
    /// BaseVMPaged; this class only advances and resets it.
    /// </summary>
    public class VMAllGames : BaseVMPaged
    {
        /// <summary>
        /// Game store client used for loading games and server time; RefreshGameList dereferences
        /// it first, so it must be assigned before any refresh runs.
        /// </summary>
        protected IGameStoreClientEx server;
        /// <summary>
        /// Search string actually sent to GetGamesAsync. It is copied from SearchText only when a
        /// search runs or is cleared, so typing alone does not change what later pages request.
        /// </summary>
        protected String searchKey;
        /// <summary>
        /// Passed to GameStoreController.Transform for every added game; false while sorting by
        /// price, true otherwise and after InitializeNecessary.
        /// </summary>
        protected bool isShowPercent = true;
        /// <summary>
        /// Recorded when the sort and view lists are built; neither field is read again in this
        /// class.
        /// </summary>
        protected EnumItem defaultSelectedSort;
        protected EnumItem defaultSelectedView;

        public const string SelectedDistributorPropertyName = "SelectedDistributor";
        /// <summary>
        /// Subset of Distributors the user keeps selected; LoadGames parses each Key into
        /// GameDistributors, so every key must name a member of that enum.
        /// </summary>
        private ObservableCollection<EnumItem> selectedDistributor = null;

        public ObservableCollection<EnumItem> SelectedDistributor
        {
            get
            {
                return selectedDistributor;
            }
            set
            {
                if (selectedDistributor == value)
                {
                    return;
                }
                RaisePropertyChanging(SelectedDistributorPropertyName);
                selectedDistributor = value;
                RaisePropertyChanged(SelectedDistributorPropertyName);
            }
        }

        public const string DistributorsPropertyName = "Distributors";
        private List<EnumItem> distributors = null;

        public List<EnumItem> Distributors
        {
            get
            {
                return distributors;
            }
            set
            {
                if (distributors == value)
                {
                    return;
                }
                RaisePropertyChanging(DistributorsPropertyName);
                distributors = value;
                RaisePropertyChanged(DistributorsPropertyName);
            }
        }

        public const string SelectedGenresPropertyName = "SelectedGenres";
        private ObservableCollection<EnumItem> selectedGenres = null;

        public ObservableCollection<EnumItem> SelectedGenres
        {
            get
            {
                return selectedGenres;
            }
            set
            {
                if (selectedGenres == value)
                {
                    return;
                }
                RaisePropertyChanging(SelectedGenresPropertyName);
                selectedGenres = value;
                RaisePropertyChanged(SelectedGenresPropertyName);
            }
        }

        public const string GenresPropertyName = "Genres";
        private List<EnumItem> genres = null;

        public List<EnumItem> Genres
        {
            get
            {
                return genres;
            }
            set
            {
                if (genres == value)
                {
                    return;
                }
                RaisePropertyChanging(GenresPropertyName);
                genres = value;
                RaisePropertyChanged(GenresPropertyName);
            }
        }

        public const string SelectedSortPropertyName = "SelectedSort";
        private EnumItem selectedSort = null;

        public EnumItem SelectedSort
        {
            get
            {
                return selectedSort;
            }
            // Changing the sort reloads from the first page. For a non-null value it also decides
            // whether percentages are shown; a null value leaves isShowPercent as it was.
            set
            {
                if (selectedSort == value)
                {
                    return;
                }
                RaisePropertyChanging(SelectedSortPropertyName);
                selectedSort = value;
                RaisePropertyChanged(SelectedSortPropertyName);
                RefreshGameList();

                if (value != null)
                {
                    // Only the Price sort hides percentages; for example picking Rating after
                    // Price sets isShowPercent back to true.
                    if (value.Key == GameSorts.Price.ToString())
                    {
                        isShowPercent = false;
                    }
                    else
                    {
                        isShowPercent = true;
                    }
                }
            }
        }

        public const string SortsPropertyName = "Sorts";
        private List<EnumItem> sorts = null;

        public List<EnumItem> Sorts
        {
            get
            {
                return sorts;
            }
            set
            {
                if (sorts == value)
                {
                    return;
                }
                RaisePropertyChanging(SortsPropertyName);
                sorts = value;
                RaisePropertyChanged(SortsPropertyName);
            }
        }

        public const string TypesPropertyName = "Types";
        private List<EnumItem> types = null;

        public List<EnumItem> Types
        {
            get
            {
                return types;
            }
            set
            {
                if (types == value)
                {
                    return;
                }
                RaisePropertyChanging(TypesPropertyName);
                types = value;
                RaisePropertyChanged(TypesPropertyName);
            }
        }

        public const string SelectedTypesPropertyName = "SelectedTypes";
        /// <summary>
        /// Backing field for SelectedTypes; LoadGames reads this field directly when building the
        /// type filter.
        /// </summary>
        private ObservableCollection<EnumItem> selectedTeyps = null;

        public ObservableCollection<EnumItem> SelectedTypes
        {
            get
            {
                return selectedTeyps;
            }
            set
            {
                if (selectedTeyps == value)
                {
                    return;
                }
                RaisePropertyChanging(SelectedTypesPropertyName);
                selectedTeyps = value;
                RaisePropertyChanged(SelectedTypesPropertyName);
            }
        }

        public const string ViewPropertyName = "View";
        private List<EnumItem> view = null;

        public List<EnumItem> View
        {
            get
            {
                return view;
            }
            set
            {
                if (view == value)
                {
                    return;
                }
                RaisePropertyChanging(ViewPropertyName);
                view = value;
                RaisePropertyChanged(ViewPropertyName);
            }
        }

        public const string SelectedViewPropertyName = "SelectedView";
        private EnumItem selectedView = null;

        public EnumItem SelectedView
        {
            get
            {
                return selectedView;
            }
            set
            {
                if (selectedView == value)
                {
                    return;
                }
                RaisePropertyChanging(SelectedViewPropertyName);
                selectedView = value;
                RaisePropertyChanged(SelectedViewPropertyName);
                // Like SelectedSort, choosing another expiry view reloads from the first page.
                RefreshGameList();
            }
        }

        /// <summary>
        /// Free-game flag from the last refresh that Refresh actually ran; Refresh compares against
        /// it to decide whether a reload is needed.
        /// </summary>
        private bool lastContainsFreeGame = true;

        public const string IsContainsFreeGamePropertyName = "IsContainsFreeGame";
        private bool isContainsFreeGame = true;

        /// <summary>
        /// Setting this does not reload by itself; the current value is sent with the next
        /// GetGamesAsync request.
        /// </summary>
        public bool IsContainsFreeGame
        {
            get
            {
                return isContainsFreeGame;
            }
            set
            {
                if (isContainsFreeGame == value)
                {
                    return;
                }
                RaisePropertyChanging(IsContainsFreeGamePropertyName);
                isContainsFreeGame = value;
                RaisePropertyChanged(IsContainsFreeGamePropertyName);
            }
        }

        public const string SearchTextPropertyName = "SearchText";
        private string searchText = null;

        /// <summary>
        /// Text bound to the search box. UpdateSearchTipsCommand reads it for suggestions, while
        /// searches copy it into searchKey.
        /// </summary>
        public string SearchText
        {
            get
            {
                return searchText;
            }

            set
            {
                if (searchText == value)
                {
                    return;
                }
                RaisePropertyChanging(SearchTextPropertyName);
                searchText = value;
                RaisePropertyChanged(SearchTextPropertyName);
            }
        }

        public const string GamesPropertyName = "Games";
        /// <summary>
        /// Can be set to null by searches and clears; loading code recreates the collection lazily
        /// when results arrive.
        /// </summary>
        protected ObservableCollection<GameEx> games = new ObservableCollection<GameEx>();

        public ObservableCollection<GameEx> Games
        {
            get
            {
                return games;
            }
            set
            {
                if (games == value)
                {
                    return;
                }
                RaisePropertyChanging(GamesPropertyName);
                games = value;
                RaisePropertyChanged(GamesPropertyName);
            }
        }

        public const string CurrentServerTimePropertyName = "CurrentServerTime";
        private DateTime? currentServerTime = null;

        public DateTime? CurrentServerTime
        {
            get
            {
                return currentServerTime;
            }
            set
            {
                // Nullable.Equals treats two nulls as equal and otherwise compares the values, so
                // assigning the same time raises no notifications.
                if (Nullable.Equals(currentServerTime, value))
                {
                    return;
                }
                RaisePropertyChanging(CurrentServerTimePropertyName);
                currentServerTime = value;
                RaisePropertyChanged(CurrentServerTimePropertyName);
            }
        }

        public const string IsEnableFilterPropertyName = "IsEnableFilter";
        private bool isEnableFilter = false;

        /// <summary>
        /// False while LoadGames is in progress and true after it finishes; IsHideOwnedChange
        /// reloads only when it is true, so toggling during a load does not start a second one.
        /// </summary>
        public bool IsEnableFilter
        {
            get
            {
                return isEnableFilter;
            }
            set
            {
                if (isEnableFilter == value)
                {
                    return;
                }
                RaisePropertyChanging(IsEnableFilterPropertyName);
                isEnableFilter = value;
                RaisePropertyChanged(IsEnableFilterPropertyName);
            }
        }

        /// <summary>
        /// The hide-owned command is created first, and InitializeNecessary fills the option lists
        /// without starting a load, since server is still null here.
        /// </summary>
        public VMAllGames()
        {
            _isHideOwnedChangeCommand = new RelayCommand(IsHideOwnedChange, CanIsHideOwnedChange);
            InitializeNecessary();

            // Registered for the "GameStoreClientExExchangeRateChanged" token; rewrites the label
            // of the existing Price item in Sorts in place instead of rebuilding the list.
            Messenger.Default.Register<object>(this, "GameStoreClientExExchangeRateChanged", (sender) =>
            {
                var priceLatest = Sorts.FirstOrDefault(m => m.Key == GameSorts.Price.ToString());
                if (priceLatest != null)
                {
                    RegionInfo regionInfo = GameStoreClientEx.GetCurrentCurrencyInfo();
                    Type geneTy = typeof(GameSorts);
                    // A fresh item still holds the "$" placeholder, so the replace works even
                    // after an earlier replacement removed it from the current label.
                    EnumItem eiGeneItem = GameStoreController.GenreEnumItem(GameSorts.Price.ToString(), geneTy);
                    string symbol = UtilityHelper.GetGameStoreCurrencySymbol(regionInfo);
                    priceLatest.Value = eiGeneItem.Value.Replace("$", symbol);
                }
            });
        }

        /// <summary>
        /// Constructor for normal use: after the base setup it stores the client and loads the
        /// first page at once.
        /// </summary>
        public VMAllGames(IGameStoreClientEx server)
            : this()
        {
            if (IsInDesignMode)
            {
                return;
            }
            Index = 1;
            this.server = server;
            // Runs with the default selections from InitializeNecessary, so the first request uses
            // all filters unrestricted and the default sort.
            RefreshGameList();
        }

        /// <summary>
        /// Constructor that opens with a search. It rebuilds the option lists in the same order as
        /// InitializeNecessary, then loads the first page through Search instead of
        /// RefreshGameList.
        /// </summary>
        public VMAllGames(IGameStoreClientEx server, String searchText)
            : this()
        {
            if (IsInDesignMode)
            {
                return;
            }
            Index = 1;
            this.server = server;

            Distributors = GameStoreController.GeneralData(typeof(GameDistributors), true);
            SelectedDistributor = new ObservableCollection<EnumItem>(Distributors);

            Genres = GameStoreController.GeneralData(typeof(GameGenres), true);
            SelectedGenres = new ObservableCollection<EnumItem>(Genres);

            Types = GenrealTypes();
            SelectedTypes = new ObservableCollection<EnumItem>(Types);

            Sorts = GeneralSorts();
            string defaultSortStr = GetDefaultSort();
            // Assigning the field rather than the property skips the setter's RefreshGameList
            // call, so no load starts before Search; the notification is raised by hand instead.
            defaultSelectedSort = selectedSort = Sorts.FirstOrDefault(m => m.Key == defaultSortStr);
            RaisePropertyChanged(SelectedSortPropertyName);

            View = GenrealViews();
            defaultSelectedView = selectedView = View[0];
            RaisePropertyChanged(SelectedViewPropertyName);

            // Sets SearchText and runs the search command, which copies the text into searchKey
            // and requests page one.
            Search(searchText);
        }
        /// <summary>
        /// Builds the sort options in display order: Popularity, SavePercentage, Rating, Price,
        /// AddTimeInverse, MostReviews. It is virtual so subclasses can offer a different set.
        /// </summary>
        protected virtual List<EnumItem> GeneralSorts()
        {
            List<EnumItem> sorts = new List<EnumItem>();

            Type geneTy = typeof(GameSorts);
            sorts.Add(GameStoreController.GenreEnumItem(GameSorts.Popularity.ToString(), geneTy));
            sorts.Add(GameStoreController.GenreEnumItem(GameSorts.SavePercentage.ToString(), geneTy));
            sorts.Add(GameStoreController.GenreEnumItem(GameSorts.Rating.ToString(), geneTy));
            EnumItem eiGeneItem = GameStoreController.GenreEnumItem(GameSorts.Price.ToString(), geneTy);
            RegionInfo regionInfo = GameStoreClientEx.GetCurrentCurrencyInfo();
            // The Price label holds a "$" placeholder, which is replaced with the symbol of the
            // current currency region.
            eiGeneItem.Value = eiGeneItem.Value.Replace("$", regionInfo.CurrencySymbol);
            sorts.Add(eiGeneItem);
            sorts.Add(GameStoreController.GenreEnumItem(GameSorts.AddTimeInverse.ToString(), geneTy));
            sorts.Add(GameStoreController.GenreEnumItem(GameSorts.MostReviews.ToString(), geneTy));

            return sorts;
        }
        /// <summary>
        /// Expiry-window options; InitializeNecessary selects the first one, All, by default.
        /// </summary>
        private List<EnumItem> GenrealViews()
        {
            
            List<EnumItem> views = new List<EnumItem>();

            Type viewTy = typeof(ExpireTimeTypes);

            views.Add(GameStoreController.GenreEnumItem(ExpireTimeTypes.All.ToString(), viewTy));
            views.Add(GameStoreController.GenreEnumItem(ExpireTimeTypes.ExpiresToday.ToString(), viewTy));
            views.Add(GameStoreController.GenreEnumItem(ExpireTimeTypes.ExpiresWithinAWeek.ToString(), viewTy));
            views.Add(GameStoreController.GenreEnumItem(ExpireTimeTypes.ExpiresWithinAMonth.ToString(), viewTy));
            views.Add(GameStoreController.GenreEnumItem(ExpireTimeTypes.RestOfYear.ToString(), viewTy));

            return views;
        }
        /// <summary>
        /// Type filter options, Normal and Preorder, all selected by default.
        /// </summary>
        private List<EnumItem> GenrealTypes()
        {

            List<EnumItem> views = new List<EnumItem>();

            Type viewTy = typeof(GameTypeSearchOptions);

            views.Add(GameStoreController.GenreEnumItem(GameTypeSearchOptions.Normal.ToString(), viewTy));
            views.Add(GameStoreController.GenreEnumItem(GameTypeSearchOptions.Preorder.ToString(), viewTy));

            return views;
        }

        public const string SearchResultSourcePropertyName = "SearchResultSource";
        /// <summary>
        /// Suggestion list for the search box; it is always updated in place, so anything bound to
        /// it keeps the same collection.
        /// </summary>
        private ObservableCollection<string> searchResultSource = new ObservableCollection<string>();

        public ObservableCollection<string> SearchResultSource
        {
            get
            {
                return searchResultSource;
            }
            set
            {
                if (searchResultSource == value)
                {
                    return;
                }
                RaisePropertyChanging(SearchResultSourcePropertyName);
                searchResultSource = value;
                RaisePropertyChanged(SearchResultSourcePropertyName);
            }
        }

        public const string IsHideOwnedPropertyName = "IsHideOwned";
        private bool _isHideOwned = false;

        /// <summary>
        /// Raises only PropertyChanged and starts no reload; IsHideOwnedChangeCommand does the
        /// reload, and the value is sent with each GetGamesAsync request.
        /// </summary>
        public bool IsHideOwned
        {
            get
            {
                return _isHideOwned;
            }
            set
            {
                if (_isHideOwned == value)
                {
                    return;
                }

                _isHideOwned = value;
                RaisePropertyChanged(IsHideOwnedPropertyName);
            }
        }

        /// <summary>
        /// Created lazily by LoadNextPageCommand; protected so subclasses can supply their own.
        /// </summary>
        protected RelayCommand loadNextPageCommand;

        #region LoadNextPageCommand

        public virtual RelayCommand LoadNextPageCommand
        {
            get
            {
                return loadNextPageCommand
                    ?? (loadNextPageCommand = new RelayCommand(ExecuteLoadNextPageCommand, CanExecuteLoadNextPageCommand));
            }
        }

        /// <summary>
        /// Appends the next page to Games. Because it is async void, callers such as
        /// RefreshGameList get control back at the first await, before the page arrives.
        /// </summary>
        protected virtual async void ExecuteLoadNextPageCommand()
        {
            // When offline no page is requested and CurrentPage stays where it was.
            if (GameStoreController.CheckIsOffline())
            {
                ErrorMessage = UtilityHelper.GetStringResources("VR_FailedToInitialize");
                IsShowErrMessage = true;
                return;
            }

            var games = await LoadGames();
            // A true result from HandleResponse is treated as failure; ShowMessage then shows the
            // error inline if nothing is listed, or as a dialog over existing results.
            if (GameStoreController.HandleResponse(games, "LoadGamesList失败", false))
            {
                string errMessage = GameStoreController.GetErrorMessage(games.Status);
                ShowMessage(errMessage);
                return;
            }

            // Checked before the new items are added, so it fires only on an empty first page; on
            // a later page Games already has items and no message appears.
            if (IsNeedShowEmptyMessage(games))
            {
                IsShowErrMessage = true;
                ErrorMessage = UtilityHelper.GetStringResources("NoResultsFoundTitle");
            }

            if (games.Data != null)
            {
                foreach (var game in games.Data)
                {
                    // Games may have been set to null by a search or clear, so the collection is
                    // recreated before the first add.
                    if (Games == null)
                    {
                        Games = new ObservableCollection<GameEx>();
                    }
                    this.Games.Add(GameStoreController.Transform(game, isShowPercent));

                }
            }
        }
        /// <summary>
        /// Blocks paging during any load and until all four selections exist; LoadGames
        /// dereferences the genre, distributor, sort and view selections.
        /// </summary>
        protected virtual bool CanExecuteLoadNextPageCommand()
        {
            return !IsLoading
                && !IsLoadingNext
                && (selectedDistributor != null)
                && (selectedGenres != null)
                && (selectedSort != null)
                && (selectedView != null);
        }

        #endregion

        private RelayCommand cleanSearchCommand;
        #region CleanSearchCommand

        public RelayCommand CleanSearchCommand
        {
            get
            {
                return cleanSearchCommand
                    ?? (cleanSearchCommand = new RelayCommand(ExecuteCleanSearchCommand, CanExecuteCleanSearchCommand));
            }
        }
        /// <summary>
        /// Clears the typed text and the active key together so the reload requests unfiltered
        /// results.
        /// </summary>
        private void ExecuteCleanSearchCommand()
        {
            searchKey = SearchText = null;

            // Set to null rather than cleared, so RefreshGameList skips its Clear and a new
            // collection is created once results arrive.
            Games = null;

            RefreshGameList();
        }
        private bool CanExecuteCleanSearchCommand()
        {
            return !IsLoading && !IsLoadingNext;
        }

        #endregion

        #region GotoComparePriceCommand

        private RelayCommand<GameEx> gotoComparePriceCommand;
        #region GotoComparePriceCommand

        public RelayCommand<GameEx> GotoComparePriceCommand
        {
            get
            {
                return gotoComparePriceCommand
                    ?? (gotoComparePriceCommand = new RelayCommand<GameEx>(ExecuteGotoComparePriceCommand, CanExecuteGotoComparePriceCommand));
            }
        }
        #endregion

        /// <summary>
        /// Opens a detail page chosen by the game's source type. Types other than Bundle, Game and
        /// HumbleBundle do nothing.
        /// </summary>
        private void ExecuteGotoComparePriceCommand(GameEx game)
        {
            // With whenOffNoticeUser set, the user is notified when offline and no page is opened.
            if (GameStoreController.CheckIsOffline(whenOffNoticeUser: true))
            {
                return;
            }

            if (game.SourceGame.Type == GameTypes.Bundle)
            {
                VMBundlePrices vm = KernelLoader.Kernel.Get<VMBundlePrices>();
                vm.Initlize(game);

                GameStoreController.NavigateToView(vm);
            }
            else if (game.SourceGame.Type == GameTypes.Game)
            {
                VMComparePrices vm = KernelLoader.Kernel.Get<VMComparePrices>();
                vm.Initlize(game, true, true);

                GameStoreController.NavigateToView(vm);
                // Navigation happens first; reporting the comparison to the detect module is
                // wrapped in try/catch, so a failure there is only logged and does not affect the
                // opened page.
                if (game.SourceGame != null)
                {
                    try
                    {
                        DCSService.GetDetectModule<Ixtelin.Evnelia.Model.BigData.Interfaces.IDealsDetectModule>().ComparePrice(game.SourceGame.Name);
                    }
                    catch (Exception ex)
                    {
                        UtilityHelper.PrintLog(String.Format("[VMAllGames] ExecuteGoToComparePriceCommand collect bigdata failed.\r\n{0}", ex), console: true);
                    }
                }
            }
            else if (game.SourceGame.Type == GameTypes.HumbleBundle)
            {
                // Unlike the other branches this view model is constructed directly, and ViewLoad
                // runs only after navigation.
                VMHumbleBundleDetail vm = new VMHumbleBundleDetail { Game = game.SourceGame };

                GameStoreController.NavigateToView(vm);

                vm.ViewLoad(null);
            }
        }
        private bool CanExecuteGotoComparePriceCommand(GameEx game)
        {
            return game != null;
        }

        #endregion

        
        private RelayCommand searchCommand;
        #region SearchCommand

        public RelayCommand SearchCommand
        {
            get
            {
                return searchCommand
                    ?? (searchCommand = new RelayCommand(ExecuteSearchCommand, CanExecuteSearchCommand));
            }
        }
        /// <summary>
        /// Starts a new search from page one. The key is captured from SearchText before any await,
        /// so later typing does not alter this request.
        /// </summary>
        protected virtual async void ExecuteSearchCommand()
        {
            searchKey = SearchText;
            Games = null;
            // With CurrentPage at -1, LoadGames advances it to 0, shows the full loading state and
            // requests page 1.
            CurrentPage = -1;

            if (GameStoreController.CheckIsOffline(whenOffNoticeUser: true))
            {
                Games = null;
                return;
            }

            var games = await LoadGames();
            if (GameStoreController.HandleResponse(games, "SearchCommand失败", false))
            {
                IsShowErrMessage = true;
                ErrorMessage = GameStoreController.GetErrorMessage(games.Status);
                return;
            }

            if (games.Data != null)
            {
                foreach (var game in games.Data)
                {
                    if (Games == null)
                    {
                        Games = new ObservableCollection<GameEx>();
                    }
                    this.Games.Add(GameStoreController.Transform(game, isShowPercent));
                }
            }

            // Checked after adding: when data arrived Games is non-empty and no message shows;
            // when none arrived Games is still null and the empty message appears.
            if (IsNeedShowEmptyMessage(games))
            {
                IsShowErrMessage = true;
                ErrorMessage = UtilityHelper.GetStringResources("NoResultsFoundTitle");
            }
        }
        /// <summary>
        /// Searching is blocked while either loading state is active; Search then only updates the
        /// text.
        /// </summary>
        protected virtual bool CanExecuteSearchCommand()
        {
            return !IsLoading && !IsLoadingNext;
        }
        #endregion

        private RelayCommand refreshCommand;
        #region RefreshCommand

        public RelayCommand RefreshCommand
        {
            get
            {
                return refreshCommand
                    ?? (refreshCommand = new RelayCommand(ExecuteRefreshCommand, CanExecuteRefreshCommand));
            }
        }
        private void ExecuteRefreshCommand()
        {
            RefreshGameList();
        }
        private bool CanExecuteRefreshCommand()
        {
            return !IsLoading && !IsLoadingNext;
        }

        #endregion

        private RelayCommand ppdateSearchTipsCommand;
        #region UpdateSearchTipsCommand

        public RelayCommand UpdateSearchTipsCommand
        {
            get
            {
                return ppdateSearchTipsCommand
                    ?? (ppdateSearchTipsCommand = new RelayCommand(ExecuteUpdateSearchTipsCommand, CanExecuteUpdateSearchTipsCommand));
            }
        }
        /// <summary>
        /// Refreshes suggestions for the current text. Failed or thrown requests leave the previous
        /// suggestions untouched.
        /// </summary>
        protected virtual async void ExecuteUpdateSearchTipsCommand()
        {
            string searchText = SearchText;
            // Empty or whitespace-only text clears the suggestions without a request.
            if (String.IsNullOrWhiteSpace(searchText))
            {
                searchResultSource.Clear();
                return;
            }

            List<string> searchTips = null;

            // Resolves the client from the kernel rather than using the server field.
            IGameStoreClientEx gameStoreClient = KernelLoader.Kernel.Get<IGameStoreClientEx>();
            IGameStoreResponse<IEnumerable<string>> response = new GameStoreResponse<IEnumerable<string>>();
            try
            {
                // A thrown exception is turned into an Exception status, so the status check below
                // handles errors and failures the same way.
                response = await gameStoreClient.GetSearchTipsAsync(searchText);
            }
            catch (Exception ex)
            {
                response.Description = ex.ToString();
                response.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(String.Format("[AllGames] [ExecuteUpdateSearchTipsCommand] GetSearchTipsAsync failed.\r\n{0}", ex), console: true);
            }

            if (response.Status == GameStoreResponseStatuses.Success)
            {
                searchTips = response.Data.ToList();
            }

            if (searchTips == null)
            {
                return;
            }

            // Trims from the end until the counts match. Example: 5 shown, 3 tips: i runs 4, 3 and
            // stops at 2, leaving 3. With 0 tips the loop stops at -1, so all entries are removed.
            if (searchResultSource.Count > searchTips.Count)
            {
                for (int i = searchResultSource.Count - 1; i != searchTips.Count - 1; --i)
                {
                    searchResultSource.RemoveAt(i);
                }
            }
            // Overwrites existing slots and appends the rest, so the bound collection keeps its
            // identity and changes only where needed.
            for (int i = 0; i < searchTips.Count; ++i)
            {
                if (searchResultSource.Count <= i)
                {
                    searchResultSource.Add(searchTips[i]);
                }
                else
                {
                    searchResultSource[i] = searchTips[i];
                }
            }
        }
        protected virtual bool CanExecuteUpdateSearchTipsCommand()
        {
            return true;
        }
        #endregion

        #region IsHideOwnedChangeCommand

        public const string IsDuringIsHideOwnedChangePropertyName = "IsDuringIsHideOwnedChange";
        private bool _isDuringIsHideOwnedChange = false;

        /// <summary>
        /// Read-only outside the class; true only while IsHideOwnedChange is running, and the
        /// command's CanExecute follows it.
        /// </summary>
        public bool IsDuringIsHideOwnedChange
        {
            get
            {
                return _isDuringIsHideOwnedChange;
            }
        }

        private RelayCommand _isHideOwnedChangeCommand;

        public ICommand IsHideOwnedChangeCommand
        {
            get
            {
                return _isHideOwnedChangeCommand;
            }
        }

        /// <summary>
        /// Handler for the hide-owned command. The busy flag covers only the synchronous part:
        /// RefreshGameList returns at the first await, so it is cleared before the new page
        /// arrives.
        /// </summary>
        private void IsHideOwnedChange()
        {
            try
            {
                SetIsDuringIsHideOwnedChange(true);

                // Reloads only when no LoadGames is in progress; a toggle made mid-load is not
                // reapplied until the next refresh.
                if (IsEnableFilter)
                {
                    RefreshGameList();
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(String.Format("[VMAllGames] IsHideOwnedChange failed.\r\n{0}", ex), console: true);
            }
            finally
            {
                // Runs even after an exception, so the command never stays disabled.
                SetIsDuringIsHideOwnedChange(false);
            }
        }

        private bool CanIsHideOwnedChange()
        {
            return !_isDuringIsHideOwnedChange;
        }

        /// <summary>
        /// Updates the flag, then re-queries the command's CanExecute and notifies bindings of the
        /// new value.
        /// </summary>
        private void SetIsDuringIsHideOwnedChange(bool isDuring)
        {
            _isDuringIsHideOwnedChange = isDuring;

            RaiseIsHideOwnedChangeCanExecuteChanged();

            RaisePropertyChanged(IsDuringIsHideOwnedChangePropertyName);
        }

        private void RaiseIsHideOwnedChangeCanExecuteChanged()
        {
            if (_isHideOwnedChangeCommand != null)
            {
                _isHideOwnedChangeCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region Help Method

        /// <summary>
        /// Inline error when nothing is listed, otherwise a dialog, so already loaded games stay
        /// visible.
        /// </summary>
        private void ShowMessage(string message)
        {
            if (Games == null || Games.Count == 0)
            {
                IsShowErrMessage = true;
                ErrorMessage = message;
            }
            else
            {
                GameStoreController.ShowTipDialog(message);
            }
        }

        /// <summary>
        /// True only for a successful response with no data while Games is null or empty. Failed
        /// responses always return false because they show their own error.
        /// </summary>
        protected bool IsNeedShowEmptyMessage(IGameStoreResponse<IEnumerable<Game>> receivedModel)
        {
            if (receivedModel.Status == GameStoreResponseStatuses.Success)
            {
                if (Games == null || Games.Count == 0)
                {
                    return receivedModel.Data == null || receivedModel.Data.Count() == 0;
                }
            }

            return false;
        }

        /// <summary>
        /// Reloads from the first page with the current filters. The collection is cleared rather
        /// than replaced, and the load is skipped when CanExecuteLoadNextPageCommand refuses.
        /// </summary>
        public virtual void RefreshGameList()
        {
            server.ClearWishlistSearchTips();
            // LoadGames adds one before requesting, so -1 becomes page index 0, sent as request
            // page 1.
            CurrentPage = -1;
            if (Games != null)
            {
                Games.Clear();
            }
            if (CanExecuteLoadNextPageCommand())
            {
                ExecuteLoadNextPageCommand();
            }
        }
        /// <summary>
        /// Fetches one page and always returns a response, never throws from GetGamesAsync. It
        /// advances CurrentPage, so each call moves one page forward.
        /// </summary>
        private async Task<IGameStoreResponse<IEnumerable<Game>>> LoadGames()
        {
            // Cleared here and restored at the end; IsHideOwnedChange uses it to avoid reloading
            // during a fetch.
            IsEnableFilter = false;

            // CurrentPage is zero-based while the request page is one-based; for example
            // CurrentPage 1 sends tempPage 2.
            CurrentPage = CurrentPage + 1;
            int tempPage = CurrentPage + 1;
            IsShowErrMessage = false;

            // The first page uses the full loading state with a 200 ms wait; later pages use the
            // next-page indicator with a 3000 ms wait.
            if (CurrentPage <= 0)
            {
                SetLoading(loading: true, waitMilliseconds: 200);
            }
            else
            {
                const int defaultCollapsedWhenPressedTimeSpanMs = 3000;
                SetLoadingNext(loading: true, waitMilliseconds: defaultCollapsedWhenPressedTimeSpanMs);
            }

            // Re-queries the search command, whose CanExecute depends on the loading flags just
            // set.
            SearchCommand.RaiseCanExecuteChanged();

            #region 获取服务器时间

            // Server time is refreshed before every page; a failure is only logged and the game
            // request still proceeds.
            try
            {
                var ss = await server.UpdateServerTimeAsync(true);
                if (!GameStoreController.HandleResponse(ss, "UpdateServerTime失败", false))
                {
                    CurrentServerTime = ss.Data;
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(String.Format("[Deals] [AllGames] [LoadGames] UpdateServerTimeAsync failed.\r\n{0}", ex), console: true);
            }

            #endregion

            // Each selected item's Key is parsed into the enum, so the keys must match member
            // names exactly or Enum.Parse throws.
            GameGenres[] genres = null;
            genres = selectedGenres
                .Select(m => (GameGenres)Enum.Parse(typeof(GameGenres), m.Key)).ToArray();
            GameDistributors[] distributors = null;
            distributors = selectedDistributor
                .Select(m => (GameDistributors)Enum.Parse(typeof(GameDistributors), m.Key)).ToArray();

            GameTypeSearchOptions[] types = null;
            types = selectedTeyps
                .Select(m => (GameTypeSearchOptions)Enum.Parse(typeof(GameTypeSearchOptions), m.Key)).ToArray();

            // When every option is selected, null is sent instead of the full array. Example: 5 of
            // 5 genres gives null, 3 of 5 gives an array of 3, and none selected gives an empty
            // array.
            if (genres.Length == Genres.Count)
            {
                genres = null;
            }
            if (distributors.Length == Distributors.Count)
            {
                distributors = null;
            }
            if (types.Length == Types.Count)
            {
                types = null;
            }
            // No category is set from this view, so null is always sent.
            GameCateories? category = null;
            IGameStoreResponse<IEnumerable<Game>> result = new GameStoreResponse<IEnumerable<Game>>();
            try
            {
                // Sort and view keys are converted with ConvertEnum, so selectedSort and
                // selectedView must be non-null here.
                var gs = await server.GetGamesAsync(category, genres, distributors, searchKey, ConvertEnum<GameSorts>(selectedSort.Key), types,
                    ConvertEnum<ExpireTimeTypes>(selectedView.Key), IsContainsFreeGame, IsHideOwned, tempPage, pageSize);
                result = gs;
            }
            catch (Exception ex)
            {
                // The exception becomes an Exception status, so callers detect it through
                // HandleResponse like any other failure.
                result.Description = ex.ToString();
                result.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(String.Format("[Deals] [AllGames] [LoadGames] GetGamesAsync failed.\r\n{0}", ex), console: true);
            }

            // Both loading states are reset whichever one was set; then the search command is
            // re-queried and filtering is re-enabled.
            await SetLoading(false, true, 500);
            await SetLoadingNext(false, true, 3000);
            SearchCommand.RaiseCanExecuteChanged();
            IsEnableFilter = true;
            return result;
        }

        /// <summary>
        /// Case-sensitive Enum.Parse; a key that names no member of T throws ArgumentException.
        /// </summary>
        protected T ConvertEnum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// Sets the text first, so it is kept even when a running load blocks the search.
        /// </summary>
        public void Search(string text)
        {
            SearchText = text;
            if (CanExecuteSearchCommand())
            {
                ExecuteSearchCommand();
            }
        }

        /// <summary>
        /// Returns to the default filters and empty search, then loads the first page.
        /// </summary>
        protected virtual void ReInitlize()
        {
            InitializeNecessary();
            RefreshGameList();
        }
        /// <summary>
        /// Resets all filters to their defaults. It does not start a load, so the constructors and
        /// ReInitlize decide when loading begins.
        /// </summary>
        protected virtual void InitializeNecessary()
        {
            IsContainsFreeGame = true;
            isShowPercent = true;
            Distributors = GameStoreController.GeneralData(typeof(GameDistributors), true);
            SelectedDistributor = new ObservableCollection<EnumItem>(Distributors);

            Genres = GameStoreController.GeneralData(typeof(GameGenres), true);
            SelectedGenres = new ObservableCollection<EnumItem>(Genres);

            Types = GenrealTypes();
            SelectedTypes = new ObservableCollection<EnumItem>(Types);

            Sorts = GeneralSorts();
            string defaultSortStr = GetDefaultSort();
            // Field assignment avoids the SelectedSort setter's reload. If GetDefaultSort names no
            // item in Sorts, the sort becomes null and loading stays disabled.
            defaultSelectedSort = selectedSort = Sorts.FirstOrDefault(m => m.Key == defaultSortStr);
            RaisePropertyChanged(SelectedSortPropertyName);

            View = GenrealViews();
            defaultSelectedView = selectedView = View[0];
            RaisePropertyChanged(SelectedViewPropertyName);

            // Games is nulled, not cleared; the next load creates a new collection.
            searchKey = SearchText = null;
            Games = null;
        }

        /// <summary>
        /// Virtual so subclasses can start with another sort; the key must match an item built by
        /// GeneralSorts.
        /// </summary>
        protected virtual String GetDefaultSort()
        {
            return GameSorts.Rating.ToString();
        }

        /// <summary>
        /// Reloads unless nothing changed and the free-game flag equals the last one applied.
        /// Example: last true, Refresh(false, true) only restores IsContainsFreeGame;
        /// Refresh(false, false) stores false and reloads.
        /// </summary>
        public void Refresh(bool isChanged, bool isContainsFreeGame)
        {
            if (!isChanged && lastContainsFreeGame == isContainsFreeGame)
            {
                // Restores the property to the last applied value, undoing an edit that was not
                // applied.
                IsContainsFreeGame = lastContainsFreeGame;
                return;
            }
            // Only the tracking field is updated; the reload uses whatever IsContainsFreeGame
            // holds.
            lastContainsFreeGame = isContainsFreeGame;
            RefreshGameList();
        }

        /// <summary>
        /// Refreshes CurrentServerTime alone, with a client resolved from the kernel; failures are
        /// logged and leave the previous time.
        /// </summary>
        public async void UpdateServerTime()
        {
            try
            {
                var ss = await KernelLoader.Kernel.Get<IGameStoreClientEx>().UpdateServerTimeAsync(true);
                if (!GameStoreController.HandleResponse(ss, "UpdateServerTime失败", false))
                {
                    CurrentServerTime = ss.Data;
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(String.Format("[Deals] [AllGames] [UpdateServerTime] failed.\r\n{0}", ex), console: true);
            }

        }
        #endregion


    }
}
