/*
 * Shows the signed-in user's wishlist as a paged, filterable list of games, and lets the user open
 * a purchase view, remove entries, search, and share the list when it is public. Every load goes
 * through LoadNextPage, then GetWishlist, then GetWishlistRaw. GetWishlistRaw refreshes the server
 * time, turns the selected filter items into enums and asks the server for one page, starting at
 * the number of games already loaded. AddGames then wraps each result for display. A sync view
 * model taken from ViewModelLocator is shared with this one: the constructor subscribes to its
 * start and complete events and Cleanup must unsubscribe. The privacy setting is saved through
 * that sync object, and only a public wishlist gets share info, which enables the share commands.
 */
using Ninject;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Ixtelin.Evnelia.Model;
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Ixtelin.Kel.ViewModel.VMWishlist
    /// </summary>
    public class VMWishlist : VMAllGames
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="VMWishlist"/> class.
        /// </summary>
        /// <param name="server">The server.</param>
        public VMWishlist(IGameStoreClientEx server)
        {
            // pageSize is passed as countPerQuery to GetWishesAsync, so each request asks the
            // server for at most 20 games.
            pageSize = 20;
            Index = 3;
            this.server = server;
            // The sync view model comes from the locator rather than being created here, so it can
            // outlive this instance; the handlers attached below must be detached in Cleanup, or
            // the shared object keeps this view model alive and keeps calling it.
            _wishlistSync = ViewModelLocator.GameStoreThirdpartWishlistSyncVM;
            _wishlistSync.OnSyncComplete += _wishlistSync_OnSyncComplete;
            _wishlistSync.OnSyncStart += _wishlistSync_OnSyncStart;
            // While an import is running the first load is skipped; the OnSyncComplete handler
            // calls RefreshGameList once the sync ends, so the list is loaded exactly when the
            // imported data is available.
            if (!_wishlistSync.IsImporting)
            {
                RefreshGameList();
            }
        }

        #endregion Constructors

        #region private member

        /// <summary>
        /// Reads the stored privacy through the sync object and writes it straight into the backing
        /// field, which skips the property setter and its notification. It then calls
        /// SetWishlistPrivacy, which saves that same value and refreshes or clears the share info
        /// to match.
        /// </summary>
        private async void InitPrivacy()
        {
            isWishlistPrivacyPublic = await _wishlistSync.GetWishlistPrivacy();
            SetWishlistPrivacy(isWishlistPrivacyPublic);
        }

        /// <summary>
        /// Both sync event handlers are detached before base cleanup; the null check covers an
        /// instance whose sync object was never assigned.
        /// </summary>
        public override void Cleanup()
        {
            if (_wishlistSync != null)
            {
                _wishlistSync.OnSyncComplete -= _wishlistSync_OnSyncComplete;
                _wishlistSync.OnSyncStart -= _wishlistSync_OnSyncStart;
            }
            base.Cleanup();
        }

        /// <summary>
        /// 如果为新用户，一件娱乐都没有的时候，此属性为true，老用户Wishlist有游戏数据
        /// </summary>
        public bool ShowSyncWishlist
        {
            get { return showSyncWishlist; }
            set
            {
                // The notification is raised only on a real change, so setting the same value
                // twice does not refresh bindings.
                if (showSyncWishlist != value)
                {
                    showSyncWishlist = value;
                    RaisePropertyChanged(() => ShowSyncWishlist);
                }
            }
        }

        #endregion private member

        #region public member
        public VMThirdpartWishlistSync WishlistSync { get { return _wishlistSync; } }
        #endregion public member

        #region Properties for Wishlist privacy

        private bool isWishlistPrivacyPublic = false;
        private bool showSyncWishlist = true;
        public bool IsWishlistPrivacyPublic
        {
            get { return isWishlistPrivacyPublic; }
            set
            {
                // A new value is saved to the server through SetWishlistPrivacy after notifying.
                // If that save fails, SetWishlistPrivacy reads the real setting back and assigns
                // it here; this re-runs the setter only when the value differs, so a failed save
                // does not loop.
                if (isWishlistPrivacyPublic != value)
                {
                    isWishlistPrivacyPublic = value;
                    RaisePropertyChanged(() => IsWishlistPrivacyPublic);
                    SetWishlistPrivacy(value);
                }

            }
        }

        #endregion Properties for Wishlist privacy

        #region Intialize Command

        private RelayCommand initlizeCommand = null;
        public RelayCommand InitlizeCommand
        {
            // Created lazily on first access and then reused, so every binding shares one command
            // instance.
            get { return initlizeCommand ?? (initlizeCommand = new RelayCommand(ExecuteInitlizeCommand, CanExecuteInitlizeCommand)); }
        }

        private void ExecuteInitlizeCommand()
        {
            // Does nothing when nothing is loaded; only a non-empty list with no item flagged as
            // wishlisted gets the empty-wishlist message.
            if (Games == null || Games.Count == 0)
            {
                return;
            }
            //Check the wishlist game.
            if (Games.Count(m => m.IsInWishlist) == 0)
            {
                IsShowErrMessage = true;
                ErrorMessage =  UtilityHelper.GetStringResources("GameStore_NoGamesInWishlistTitle");
                return;
            }
            IsShowErrMessage = false;
        }

        private bool CanExecuteInitlizeCommand()
        {
            return true;
        }

        #endregion

        #region Load Next Page Command

        public override RelayCommand LoadNextPageCommand
        {
            get { return loadNextPageCommand ?? (loadNextPageCommand = new RelayCommand(ExecuteLoadNextPageCommand, CanExecuteLoadNextPageCommand)); }
        }

        /// <summary>
        /// Starts at the count of games already shown: with 20 loaded, the next request asks for
        /// items from index 20.
        /// </summary>
        protected override async void ExecuteLoadNextPageCommand()
        {
            int startIndex = GetStartIndex();
            await LoadNextPage(startIndex);
        }

        protected override bool CanExecuteLoadNextPageCommand()
        {
            // A new page is refused while any load is running and until the distributor, genre,
            // sort and view selections exist, because GetWishlistRaw reads all of them when it
            // builds the request.
            return !IsLoading && !IsLoadingNext && SelectedDistributor != null && SelectedGenres != null && SelectedSort != null && SelectedView != null;
        }

        #endregion Load Next Page Command

        #region Buy Command

        private RelayCommand<GameEx> buyCommand = null;

        /// <summary>
        /// Buys the game command.
        /// </summary>
        public RelayCommand<GameEx> BuyCommand
        {
            get
            {
                return buyCommand ?? (buyCommand = new RelayCommand<GameEx>(ExecuteBuyCommand, CanExecuteBuyCommand));
            }
        }

        private void ExecuteBuyCommand(GameEx game)
        {
            // Checks run in order: an offline client stops here, then a trashed deal shows a tip
            // and stops. Only after that is the view picked by game type; a type other than the
            // three handled below does nothing.
            if (GameStoreController.CheckIsOffline(true)) { return; }

            if(game.SourceGame.Status == GameStatuses.Trash)
            {
                GameStoreController.ShowTipDialog("GameStore_DealRemoved");
                return;
            }
            if (game.SourceGame.Type == GameTypes.Bundle)
            {
                // Bundles open the shared bundle-prices view, which is initialised before
                // navigation so it shows this game when it appears.
                VMBundlePrices vm = ViewModelLocator.GameStoreBundlePricesVM;
                vm.Initlize(game);
                GameStoreController.NavigateToView(vm);
            }
            else if (game.SourceGame.Type == GameTypes.Game)
            {
                VMComparePrices vm = ViewModelLocator.GameStoreComparePricesVM;
                // Plain games open the shared compare-prices view; the two true flags are passed
                // to its Initlize as the call requires.
                vm.Initlize(game, true, true);
                GameStoreController.NavigateToView(vm);
                if (game.SourceGame != null)
                {
                    // add bigdata for deals detect module
                    try
                    {
                        // The analytics call runs after navigation and is wrapped, so a failure
                        // only logs and never undoes or blocks the view change.
                        DCSService.GetDetectModule<IDealsDetectModule>().ComparePrice(game.SourceGame.Name);
                    }
                    catch (Exception ex)
                    {
                        UtilityHelper.PrintLog(string.Format("[VMWishlist] ExecuteBuyCommand collect bigdata failed.\r\n{0}", ex));
                    }
                }
            }
            else if (game.SourceGame.Type == GameTypes.HumbleBundle)
            {
                // Humble bundle details use a new view model each time rather than a shared one;
                // ViewLoad is called after it has been navigated to.
                VMHumbleBundleDetail vm = new VMHumbleBundleDetail() { Game = game.SourceGame };
                GameStoreController.NavigateToView(vm);
                vm.ViewLoad(null);
            }
        }

        private bool CanExecuteBuyCommand(GameEx game)
        {
            // Requires both the item and its SourceGame, since ExecuteBuyCommand reads
            // SourceGame.Status and Type first.
            return game != null && game.SourceGame != null;
        }

        #endregion Buy Command

        #region Remove Command

        private RelayCommand<GameEx> removeGame;
        /// <summary>
        /// 从我想买的中移除指定游戏
        /// </summary>
        public RelayCommand<GameEx> RemoveCommand
        {
            get
            {
                return removeGame ?? (removeGame = new RelayCommand<GameEx>(ExecuteRemoveCommand, CanExecuteRemoveCommand));
            }
        }

        private async void ExecuteRemoveCommand(GameEx game)
        {
            // A remove is refused while another load is running or when offline, so two server
            // calls cannot overlap.
            if (IsLoading || GameStoreController.CheckIsOffline(true)) { return; }

            SetLoading(true, true, 500);
            IGameStoreResponse result = new GameStoreResponse();
            try
            {
                // An exception is turned into a response with Exception status. This lets
                // HandleResponse deal with thrown errors and server-reported errors the same way.
                result = await server.RemoveWishAsync(game.SourceGame.ID);
            }
            catch (Exception ex)
            {
                result.Description = ex.ToString();
                result.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Deals] [Wishlist] RemoveWishAsync failed.\r\n{0}", ex));
            }
            // A true result from HandleResponse is treated as failure: loading ends and the item
            // stays in the list.
            if (GameStoreController.HandleResponse(result, string.Format("RemoveWish异常，id:{0}", game.SourceGame.ID)))
            {
                SetLoading(false, false, 500);
                RemoveCommand.RaiseCanExecuteChanged();
                return;
            }
            else
            {
                // On success the item is removed locally, without reloading the page.
                games.Remove(game);
                if (game != null && game.SourceGame != null)
                {
                    try
                    {
                        // remove bigdata for deals detect module
                        DCSService.GetDetectModule<IDealsDetectModule>().RemoveFromWishlist(game.SourceGame.Name);
                    }
                    catch (Exception ex)
                    {
                        UtilityHelper.PrintLog(string.Format("[VMWishlist] ExecuteRemoveCommand failed.\r\n{0}", ex));
                    }
                }
                //分页的情况，如果删除完本页最后一个，需要加载下一页数据, 如果一页只创建一页则需要显示暂时显示已经没有游戏了。
                if (games.Count == 10 || games.Count == 0)
                {
                    if (games.Count == 0)
                    {
                        _wishlistSync.ShowRemainedTolink = true;
                    }
                    int gamesStartCount = GetStartIndex();
                    SetLoadingNext(true, true, 3000);
                    // GetWishlist returns null on failure, and AddGames ignores null, so a failed
                    // refill just leaves the list as it is.
                    IEnumerable<Game> tempGames = await GetWishlist(gamesStartCount);
                    AddGames(tempGames);
                    await SetLoadingNext(false, true, 3000);
                }
                SetLoading(false, false, 500);
                // An emptied list gets the empty-wishlist message unless a message is already set,
                // for example by a failed refill.
                if (games.Count == 0 && string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = UtilityHelper.GetStringResources("GameStore_NoGamesInWishlistTitle");
                }
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    //只有原本存在着消息，删除完后才需要把消息显示出来。
                    IsShowErrMessage = true;
                }
                RemoveCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanExecuteRemoveCommand(GameEx game)
        {
            // Disabled for an item no longer in Games, such as one just removed, so a second click
            // on it does nothing. When Games is null only the null checks apply.
            if (game == null || game.SourceGame == null || (this.Games != null && (!this.Games.Contains(game))))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        #endregion Remove Command

        #region Search Command

        protected override async void ExecuteSearchCommand()
        {
            // Search starts a fresh result set: the text becomes searchKey, which GetWishlistRaw
            // sends and which counts as a changed filter. It then clears the list and requests
            // from index 0.
            ShowSyncWishlist = true;
            searchKey = SearchText;
            Games = null;
            CurrentPage = -1;
            if (GameStoreController.CheckIsOffline(true)) { Games = null; return; }

            SetLoading(true, true, 500);
            IGameStoreResponse<IEnumerable<Game>> receivedModel = await SearchWishlist();
            await SetLoading(false, true, 500);
            SearchCommand.RaiseCanExecuteChanged();

            // On failure the message for the response status is shown and no games are added.
            if (GameStoreController.HandleResponse(receivedModel, "SearchCommand失败"))
            {
                IsShowErrMessage = true;
                ErrorMessage =  GameStoreController.GetErrorMessage(receivedModel.Status);
                return;
            }

            if (receivedModel.Data != null)
            {
                AddGames(receivedModel.Data);
            }

            //add for VT test,bug 26735
            //无数据
            if (IsNeedShowEmptyMessage(receivedModel))
            {
                IsShowErrMessage = true;
                ErrorMessage = UtilityHelper.GetStringResources("NoResultsFoundTitle");

                // search后不显示哪些知识图表，vt说search后还显示了
                ShowSyncWishlist = false;
            }
        }

        private Task<IGameStoreResponse<IEnumerable<Game>>> SearchWishlist()
        {
            // Search always asks for the first page, using the current filters plus searchKey.
            return GetWishlistRaw(0);
        }

        #endregion Search Command

        #region Social Media Commands

        public RelayCommand FacebookShareCommand
        {
            get { return facebookShareCommand ?? (facebookShareCommand = new RelayCommand(ExecuteFacebookShareCommand, CanExecuteFacebookShareCommand)); }
        }

        private void ExecuteFacebookShareCommand()
        {
            if (shareInfo == null)
            {
                return;
            }

            // ShareUrl is put as-is into the sharer query string; Process.Start opens the URL with
            // the system's default handler, normally the browser.
            string path = string.Format("https://www.facebook.com/sharer.php?u={0}", shareInfo.ShareUrl);
            try
            {
                Process.Start(path);   //调用默认浏览器
            }
            catch (Exception ex)
            {
                // A failure to open the browser is reported through HandleResponse with a null
                // response and a message that includes the exception.
                GameStoreController.HandleResponse(null, "Open Browser Failed" + ex);
            }
        }

        private bool CanExecuteFacebookShareCommand()
        {
            return shareInfo != null;
        }

        public RelayCommand TwitterShareCommand
        {
            get { return twitterShareCommand ?? (twitterShareCommand = new RelayCommand(ExecuteTwitterShareCommand, CanExecuteTwitterShareCommand)); }
        }

        private void ExecuteTwitterShareCommand()
        {
            if (shareInfo == null)
            {
                return;
            }

            // Same flow as the Facebook share, with the tweet-intent URL; the failure report below
            // passes an extra true flag.
            string path = string.Format("https://twitter.com/intent/tweet?url={0}", shareInfo.ShareUrl);
            try
            {
                Process.Start(path);   //调用默认浏览器
            }
            catch (Exception ex)
            {
                GameStoreController.HandleResponse(null, "Open Browser Failed" + ex, true);
            }
        }

        private bool CanExecuteTwitterShareCommand()
        {
            return shareInfo != null;
        }

        public RelayCommand CopyLinkCommand
        {
            get { return copyLinkCommand ?? (copyLinkCommand = new RelayCommand(ExecuteCopyLinkCommand, CanExecuteCopyLinkCommand)); }
        }

        private void ExecuteCopyLinkCommand()
        {
           try
            {
                // Any exception, including one thrown by Clipboard.SetText, is caught and only
                // logged, so a failed copy never reaches the UI.
                if (shareInfo == null)
                {
                    return;
                }
                Clipboard.SetText(shareInfo.ShareUrl);
            }
           catch(Exception ex)
            {
                UtilityHelper.PrintLog(ex.ToString());
            }
        }

        private bool CanExecuteCopyLinkCommand()
        {
            return shareInfo != null;
        }

        #endregion Social Media Commands

        #region Private Method

        protected override async void ExecuteUpdateSearchTipsCommand()
        {
            string key = SearchText;
            // Empty or whitespace text clears the suggestions and sends no request.
            if (string.IsNullOrWhiteSpace(key))
            {
                SearchResultSource.Clear();
                return;
            }

            List<string> searchTips = null;
            // The suggestions use a client resolved from the Ninject kernel, not the server field,
            // so they still work when no server was passed in.
            IGameStoreClientEx subServer = KernelLoader.Kernel.Get<IGameStoreClientEx>();
            IGameStoreResponse<IEnumerable<string>> response = new GameStoreResponse<IEnumerable<string>>();
            try
            {
                response = await subServer.GetWishlistSearchTipsAsync(key);
            }
            catch (Exception ex)
            {
                response.Description = ex.ToString();
                response.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Wishlist] [ExecuteUpdateSearchTipsCommand] GetWishlistSearchTipsAsync failed.\r\n{0}", ex));
            }

            // Suggestions are applied only on Success; any other status, including a caught
            // exception, leaves the current list untouched.
            if (response.Status == GameStoreResponseStatuses.Success)
            {
                searchTips = response.Data.ToList();
            }

            if (searchTips == null)
            {
                return;
            }
            // SearchResultSource is updated in place instead of replaced, so the bound control
            // keeps its collection. Extra entries are trimmed from the end, and the rest are
            // overwritten or appended.
            if (SearchResultSource.Count > searchTips.Count)
            {
                // Removes from the last index down to the new count. For example, with 5 shown and
                // 3 new tips, indices 4 and 3 are removed; with 0 tips the loop stops at -1, so
                // index 0 is removed too.
                for (int i = SearchResultSource.Count - 1; i != searchTips.Count - 1; i--)
                {
                    SearchResultSource.RemoveAt(i);
                }
            }

            for (int i = 0; i < searchTips.Count; i++)
            {
                if (SearchResultSource.Count <= i)
                {
                    SearchResultSource.Add(searchTips[i]);
                }
                else
                {
                    SearchResultSource[i] = searchTips[i];
                }
            }
        }

        public async void UpdateServerTime()
        {
            // add for VT test : not login can enter wishlist.
            if (server == null)
            {
                return;
            }

            IGameStoreResponse<DateTime> tempServerTime = new GameStoreResponse<DateTime>();
            try
            {
                tempServerTime = await server.UpdateServerTimeAsync(true);
            }
            catch (Exception ex)
            {
                tempServerTime.Description = ex.ToString();
                tempServerTime.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Deals] [Wishlist] [UpdateServerTimeAsync] failed.\r\n{0}", ex));
            }

            // CurrentServerTime changes only when HandleResponse reports no error.
            if (!GameStoreController.HandleResponse(tempServerTime, "UpdateServerTime失败"))
            {
                CurrentServerTime = tempServerTime.Data;
            }
        }

        public async Task CheckWishlistSyncStatus()
        {
            // When offline the call returns at once. Otherwise the connection status is checked
            // before the sync result is fetched, and the two calls run one after the other.
            if (GameStoreController.CheckIsOffline()){ return; }
            await _wishlistSync.CheckThirdPartConnectStatus();
            await _wishlistSync.GetSyncResult();
        }

        public async void UpdatePrivacySetting()
        {
            // Store settings are loaded before InitPrivacy reads the privacy value. InitPrivacy is
            // async void and not awaited, so control returns here at its first await and the
            // notification below is raised at that point.
            await _wishlistSync.LoadGameStoreSettings();
            InitPrivacy();
            RaisePropertyChanged(() => IsWishlistPrivacyPublic);
        }

        #endregion Private Method

        #region  Private 

        int GetStartIndex()
        {
            int startCount = 0;
            // The start index equals the number of games loaded, and 0 when the list is null or
            // empty.
            if (Games != null && Games.Count >= 1)
            {
                startCount = Games.Count;
            }

            return startCount;
        }

        async Task<IGameStoreResponse<IEnumerable<Game>>> GetWishlistRaw(int startIndex)
        {
            IsShowErrMessage = false;
            ErrorMessage = null;
            // This local client, resolved from the kernel, hides the server field for the rest of
            // the method.
            IGameStoreClientEx server = KernelLoader.Kernel.Get<IGameStoreClientEx>();
            IGameStoreResponse<DateTime> tempServerTime = new GameStoreResponse<DateTime>();
            try
            {
                tempServerTime = await server.UpdateServerTimeAsync(true);
            }
            catch (Exception ex)
            {
                tempServerTime.Description = ex.ToString();
                tempServerTime.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Deals] [Wishlist] [UpdateServerTimeAsync] failed.\r\n{0}", ex));
            }

            // A failed time refresh is only logged; the wishlist request still goes ahead.
            if (!GameStoreController.HandleResponse(tempServerTime, "UpdateServerTime失败"))
            {
                CurrentServerTime = tempServerTime.Data;
            }

            // Selected item keys are parsed into enum values with Enum.Parse, which throws on a
            // key that names no member. When every option in a group is selected, null is sent
            // instead of the full array; for example, all 5 genres selected sends null for genres.
            GameGenres[] genres = SelectedGenres.Select(m => (GameGenres)Enum.Parse(typeof(GameGenres), m.Key)).ToArray();
            GameDistributors[] distributors = SelectedDistributor.Select(m => (GameDistributors)Enum.Parse(typeof(GameDistributors), m.Key)).ToArray();
            GameTypeSearchOptions[] types = SelectedTypes.Select(m => (GameTypeSearchOptions)Enum.Parse(typeof(GameTypeSearchOptions), m.Key)).ToArray();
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
            // isDefaultFilterChanged becomes true when any filter group is narrowed, a search key
            // is set, free games are excluded, or the sort or view differs from its default.
            // LoadNextPage uses it to pick between the empty-wishlist and no-results messages.
            isDefaultFilterChanged = genres != null || distributors != null || types != null || genres != null || distributors != null || types != null || searchKey != null || IsContainsFreeGame != true || SelectedSort != defaultSelectedSort || SelectedView != defaultSelectedView;
            IGameStoreResponse<IEnumerable<Game>> tempWishlist = new GameStoreResponse<IEnumerable<Game>>();
            try
            {
                // The page is requested from startIndex with pageSize items; any exception becomes
                // a response with Exception status, so callers always receive a response object.
                tempWishlist = await server.GetWishesAsync(null, genres, distributors, searchKey, ConvertEnum<GameSorts>(SelectedSort.Key), types, ConvertEnum<ExpireTimeTypes>(SelectedView.Key), isIncludeFreePlay: IsContainsFreeGame, startIndex: startIndex, countPerQuery: pageSize);

            }
            catch (Exception ex)
            {
                tempWishlist.Description = ex.ToString();
                tempWishlist.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Deals] [Wishlist] [GetWishesAsync] failed.\r\n{0}", ex));
            }
            return tempWishlist;
        }

        async Task<IEnumerable<Game>> GetWishlist(int startIndex)
        {
            IGameStoreResponse<IEnumerable<Game>> tempWishlist = new GameStoreResponse<IEnumerable<Game>>();
            try
            {
                tempWishlist = await GetWishlistRaw(startIndex);
            }
            catch (Exception ex)
            {
                tempWishlist.Description = ex.ToString();
                tempWishlist.Status = GameStoreResponseStatuses.Exception;
                UtilityHelper.PrintLog(string.Format("[Deals] [Wishlist] [GetWishlistRaw] failed.\r\n{0}", ex));
            }

            // On failure the error text is set and the sync panel is hidden. The shown list is
            // cleared and null is returned, which callers treat as no games.
            if (GameStoreController.HandleResponse(tempWishlist, "GetWishlist失败"))
            {
                ErrorMessage =  GameStoreController.GetErrorMessage(tempWishlist.Status); 

                ShowSyncWishlist = false;
                if (Games != null)
                {
                    Games.Clear();
                }
                return null;
            }
            return tempWishlist.Data;
        }

        async Task LoadNextPage(int startCount)
        {
            // add for VT test : not login can enter wishlist. 
            ShowSyncWishlist = true;
            // When offline, an initialization-failure message is shown and the method returns
            // before the filters are disabled.
            if (GameStoreController.CheckIsOffline())
            {
                ErrorMessage = UtilityHelper.GetStringResources("VR_FailedToInitialize");
                IsShowErrMessage = true; 
                ShowSyncWishlist = false;
                return;
            }

            IsEnableFilter = false;
            // A start index of 0 means a fresh first page and uses the main loading state; a later
            // page uses the next-page loading state.
            if (startCount <= 0)
            {
                SetLoading(true, true, 200);
            }
            else
            {
                SetLoadingNext(true, true, 3000);
            }

            IEnumerable<Game> tempGames = await GetWishlist(startCount);

            if (startCount <= 0)
            {
                await SetLoading(false, true, 500);
            }
            else
            {
                await SetLoadingNext(false, true, 3000);
            }
            SearchCommand.RaiseCanExecuteChanged();
            AddGames(tempGames);
            if (loadNextPageCommand != null)
            {
                loadNextPageCommand.RaiseCanExecuteChanged();
            }
            // The empty message is chosen only when nothing is loaded and no error is already set.
            // With default filters the empty-wishlist message shows with the sync panel; with
            // narrowed filters the no-results message shows and the sync panel is hidden.
            if (tempGames == null || tempGames.Count() == 0)
            {
                if (Games.Count == 0 && string.IsNullOrEmpty(ErrorMessage))
                {
                    if (!isDefaultFilterChanged)
                    {
                        ErrorMessage = UtilityHelper.GetStringResources("GameStore_NoGamesInWishlistTitle");
                        ShowSyncWishlist = true;
                    }
                    else
                    {
                        ErrorMessage = UtilityHelper.GetStringResources("NoResultsFoundTitle");
                        ShowSyncWishlist = false;
                    }
                }
            }
            // Filters are enabled again only after the results and messages are in place.
            IsEnableFilter = true;
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                //只有原本存在着消息，删除完后才需要把消息显示出来。
                IsShowErrMessage = true;
            }
        }

        void AddGames(IEnumerable<Game> tempGames)
        {
            // The collection is created even when no games arrive, so Games is non-null after any
            // load.
            if (Games == null) { Games = new ObservableCollection<GameEx>(); }
            if (tempGames != null)
            {
                foreach (Game game in tempGames)
                {
                    GameEx gameEx = GameStoreController.Transform(game, isShowPercent);
                    // Every loaded item is flagged as wishlisted; ExecuteInitlizeCommand counts
                    // this flag when deciding whether to show the empty-wishlist message.
                    gameEx.IsInWishlist = true;
                    Games.Add(gameEx);
                }
            }
        }

        protected override List<EnumItem> GeneralSorts()
        {
            var sortItems = new List<EnumItem>();
            Type type = typeof(GameSorts);
            sortItems.Add(GameStoreController.GenreEnumItem(GameSorts.Popularity.ToString(), type));
            sortItems.Add(GameStoreController.GenreEnumItem(GameSorts.Rating.ToString(), type));
            sortItems.Add(GameStoreController.GenreEnumItem(GameSorts.AddTime.ToString(), type));
            sortItems.Add(GameStoreController.GenreEnumItem(GameSorts.Expires.ToString(), type));
            sortItems.Add(GameStoreController.GenreEnumItem(GameSorts.AddTimeInverse.ToString(), type));
            // The price label's "$" is replaced with the current region's currency symbol, so in a
            // euro region it shows "€" instead. The order of the Add calls sets the order of the
            // sort list.
            EnumItem price = GameStoreController.GenreEnumItem(GameSorts.Price.ToString(), type);
            RegionInfo currentCurrrencyInfo = GameStoreClientEx.GetCurrentCurrencyInfo();
            price.Value = price.Value.Replace("$", currentCurrrencyInfo.CurrencySymbol);
            sortItems.Add(price);
            sortItems.Add(GameStoreController.GenreEnumItem(GameSorts.SavePercentage.ToString(), type));
            sortItems.Add(GameStoreController.GenreEnumItem(GameSorts.Title.ToString(), type));
            return sortItems;
        }


        #endregion

        #region Share

        private RelayCommand facebookShareCommand;
        private RelayCommand twitterShareCommand;
        private RelayCommand copyLinkCommand;
        private WishlistShareInfo shareInfo;
        bool isDefaultFilterChanged = false;

        async void SetWishlistPrivacy(bool isPublic)
        {
            // A successful public save fetches share info, which is kept only on Success;
            // otherwise the previous info stays. A successful private save clears the info and
            // returns after notifying.
            bool ret = await WishlistSync.SaveWishlistPrivacy(isPublic ? WishlistPrivacy.Public : WishlistPrivacy.Private);
            if (ret)
            {
                // update shareca url 
                if (isPublic)
                {
                    var resp = await ViewModelLocator.GameStoreClientEx.GetWishlistShareInfo();
                    if (resp.Status == GameStoreResponseStatuses.Success)
                    {
                        shareInfo = resp.Data;
                    }
                }
                else
                {
                    shareInfo = null;
                    RaisePropertyChanged(() => ReadyToShare);
                    return;
                }
            }
            else
            {
                // A failed save reads the real setting back and assigns it through the property.
                // The setter then saves again only if that value differs from the one just tried.
                bool realPrivacy = await _wishlistSync.GetWishlistPrivacy();
                IsWishlistPrivacyPublic = realPrivacy;
            }
            RaisePropertyChanged(() => ReadyToShare);
        }

        public bool ReadyToShare
        {
            get
            {
                // Sharing needs both share info and a public setting; the share commands
                // themselves check only for share info.
                return shareInfo != null && isWishlistPrivacyPublic == true;
            }
        }

        #endregion Share

        #region thirdpartSync Feature

        VMThirdpartWishlistSync _wishlistSync = null;

        private void _wishlistSync_OnSyncComplete(object sender, EventArgs e)
        {
            // An existing error message is shown again now that the sync has finished, since
            // OnSyncStart hid it.
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                IsShowErrMessage = true;
            }
            // get and update status     
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                RefreshGameList();
            });

            // When initialization failed, the sync status check is skipped; otherwise
            // CheckWishlistSyncStatus is started without being awaited.
            if (IsShowErrMessage && ErrorMessage.Equals(UtilityHelper.GetStringResources("VR_FailedToInitialize")))
            {
                return;
            }

            //更新同步信息
            CheckWishlistSyncStatus();
        }

        private void _wishlistSync_OnSyncStart(object sender, EventArgs e)
        {
            // A shown error is hidden while the sync runs, and the sync view model resets its
            // status display.
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                IsShowErrMessage = false;
            }

            _wishlistSync.ReSetToShowStatus();
        }

        #endregion
    }
}
