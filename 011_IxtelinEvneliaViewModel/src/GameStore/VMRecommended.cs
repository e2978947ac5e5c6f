/*
 * Loads the store's recommended games page by page into the inherited Games list, using the
 * inherited genre, distributor, type, sort, view and free-game filters. Given a game id, it asks
 * instead for games like that game. The constructor subscribes to the not-installed-games service
 * and loads the first page. Those events only raise IsNeedRefresh, which RefreshGameList clears,
 * so the reload is left to the view. ExecuteLoadNextPageCommand advances CurrentPage, calls
 * GetRawData for the matching one-based page and appends only games whose ID is not listed yet.
 * Cleanup detaches the service handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.Games;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// The games the store recommends for the user (RecommendedView), with the filters of all games. A game the user
    /// marks owned or not interested leaves the list; VMNotInterested lists those, VMRecommendedMoreGames the games
    /// like one game.
    /// </summary>
    public class VMRecommended : VMAllGames
    {
        /// <summary>
        /// Null for the plain recommendations, in which case GetRawData sends 0 to the server.
        /// </summary>
        private readonly int? _gameId;
        private bool _isNotInterested;
        private bool _isNeedRefresh;
        private RelayCommand<GameEx> _removeFromRecommendCommand;

        public VMRecommended(IGameStoreClientEx server)
            : this(server, null)
        {
        }

        protected VMRecommended(IGameStoreClientEx server, int? gameId)
        {
            // In the designer no server or service is touched, so the object stays empty.
            if (IsInDesignMode)
                return;

            Index = 1;
            this.server = server;
            _gameId = gameId;
            // The added and removed events both go to the same handler, which only marks the list
            // stale.
            NotInstalledGameService.Default.AddWeakNotInstalledGamesAddedHandler(OwnedGamesChanged);
            NotInstalledGameService.Default.AddWeakNotInstalledGamesRemovedHandler(OwnedGamesChanged);
            RefreshGameList();
        }

        public bool IsNotInterested
        {
            get { return _isNotInterested; }
            protected set
            {
                _isNotInterested = value;
                RaisePropertyChanged("IsNotInterested");
            }
        }

        /// <summary>True when a game was marked owned or not owned since the list was loaded.</summary>
        public bool IsNeedRefresh
        {
            get { return _isNeedRefresh; }
            private set
            {
                _isNeedRefresh = value;
                RaisePropertyChanged("IsNeedRefresh");
            }
        }

        public RelayCommand<GameEx> RemoveFromRecommendCommand
        {
            get
            {
                // Removes the game from the local Games collection only; no server call is made
                // here.
                return _removeFromRecommendCommand
                    ?? (_removeFromRecommendCommand = new RelayCommand<GameEx>(game => Games.Remove(game), game => game != null && Games != null));
            }
        }

        public override void Cleanup()
        {
            NotInstalledGameService.Default.RemoveWeakNotInstalledGamesAddedHandler(OwnedGamesChanged);
            NotInstalledGameService.Default.RemoveWeakNotInstalledGamesRemovedHandler(OwnedGamesChanged);
            base.Cleanup();
        }

        public override void RefreshGameList()
        {
            IsNeedRefresh = false;
            base.RefreshGameList();
        }

        protected override async void ExecuteLoadNextPageCommand()
        {
            // Checked before CurrentPage moves, so an offline attempt leaves the page count as it
            // was.
            if (GameStoreController.CheckIsOffline())
            {
                ErrorMessage = UtilityHelper.GetStringResources("VR_FailedToInitialize");
                IsShowErrMessage = true;
                return;
            }

            // CurrentPage counts from zero and GetRawData from one. Going from -1 to 0 shows the
            // full loading state and requests page 1; going from 0 to 1 shows the load-more state
            // and requests page 2.
            CurrentPage = CurrentPage + 1;
            if (CurrentPage <= 0)
                await SetLoading(true);
            else
                await SetLoadingNext(true);

            IGameStoreResponse<IEnumerable<Game>> response;
            try
            {
                response = await GetRawData(CurrentPage + 1, _gameId);
            }
            finally
            {
                // Both loading states are cleared in finally, so a request that throws does not
                // leave a loading indicator showing.
                await SetLoading(false);
                await SetLoadingNext(false, true, 500);
            }

            // HandleResponse returns true on failure; the error text is then shown and nothing is
            // added.
            if (GameStoreController.HandleResponse(response, "GetRecommendedGames failed", false))
            {
                IsShowErrMessage = true;
                ErrorMessage = GameStoreController.GetErrorMessage(response.Status);
                return;
            }

            // The empty-result message does not return, so any data in the response is still
            // appended below.
            if (IsNeedShowEmptyMessage(response))
            {
                IsShowErrMessage = true;
                ErrorMessage = UtilityHelper.GetStringResources("NoResultsFoundTitle");
            }

            if (response.Data == null)
                return;
            if (Games == null)
                Games = new ObservableCollection<GameEx>();
            // Skips games already listed by ID, so a game returned again on a later page is not
            // added twice.
            foreach (Game game in response.Data.Where(g => !Games.Any(p => p.SourceGame.ID == g.ID)))
                Games.Add(GameStoreController.Transform(game, isShowPercent));
        }

        /// <summary>One page (from 1) of the games recommended for the user, or like the game gameId.</summary>
        protected virtual async Task<IGameStoreResponse<IEnumerable<Game>>> GetRawData(int startIndex, int? gameId)
        {
            // Clears the previous error before each request, so an old message does not stay up
            // after a retry.
            IsShowErrMessage = false;
            ErrorMessage = null;

            // The server time is refreshed first. If that call fails, CurrentServerTime keeps its
            // previous value and the games are still requested.
            var updateServerTime = await server.UpdateServerTimeAsync(true);
            if (!GameStoreController.HandleResponse(updateServerTime, "UpdateServerTime failed", false))
                CurrentServerTime = updateServerTime.Data;

            // Filter keys are enum member names; Enum.Parse throws on a key that is not one.
            GameGenres[] genres = SelectedGenres.Select(m => (GameGenres)Enum.Parse(typeof(GameGenres), m.Key)).ToArray();
            GameDistributors[] distributors = SelectedDistributor.Select(m => (GameDistributors)Enum.Parse(typeof(GameDistributors), m.Key)).ToArray();
            GameTypeSearchOptions[] types = SelectedTypes.Select(m => (GameTypeSearchOptions)Enum.Parse(typeof(GameTypeSearchOptions), m.Key)).ToArray();

            try
            {
                // A filter with every option selected is sent as null instead of the full list:
                // with 6 genres and all 6 selected, genres.Length equals Genres.Count and null
                // goes out. A null gameId is sent as 0.
                return await server.GetRecommendedGamesAsync(null,
                    genres.Length == Genres.Count ? null : genres,
                    distributors.Length == Distributors.Count ? null : distributors,
                    searchKey,
                    ConvertEnum<GameSorts>(SelectedSort.Key),
                    types.Length == Types.Count ? null : types,
                    ConvertEnum<ExpireTimeTypes>(SelectedView.Key),
                    IsContainsFreeGame,
                    true,
                    gameId ?? 0,
                    startIndex,
                    pageSize);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[Deals] [Recommended] [GetRecommendedGamesAsync] failed.{0}{1}", Environment.NewLine, ex));
                // An exception becomes a response with status Exception, so the caller gets a
                // response object to check rather than an exception.
                return new GameStoreResponse<IEnumerable<Game>> { Status = GameStoreResponseStatuses.Exception, Description = ex.ToString() };
            }
        }

        private void OwnedGamesChanged(object sender, NotInstalledGamesArgs e)
        {
            // Only marks the list stale; the reload is left to whoever watches IsNeedRefresh.
            IsNeedRefresh = true;
        }
    }

    /// <summary>
    /// The games the store finds like one game ("more like this" on a game's pages).
    /// </summary>
    public class VMRecommendedMoreGames : VMRecommended
    {
        /// <summary>
        /// Passes gameId to the protected base constructor, so every page request asks for games
        /// like that game.
        /// </summary>
        public VMRecommendedMoreGames(IGameStoreClientEx server, int? gameId)
            : base(server, gameId)
        {
        }
    }
}
