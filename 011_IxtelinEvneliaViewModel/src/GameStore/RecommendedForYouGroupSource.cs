/*
 * Supplies recommended games sorted by rating, requesting one server page per load from the game
 * store client. Paging follows the category source: items shown plus items removed set the server
 * page, and games already shown or removed are skipped by ID. A page shorter than requested stops
 * loading until OnReset. The category passed in only labels log text and is not part of the
 * request.
 */
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Toolkit.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class RecommendedForYouGroupSource : IncrementalLoadingSource<GameThumbnailViewModel>
    {
        IGameStoreClientEx _client;
        Category _category;
                
        private bool _hasMoreItems = true;
        /// <summary>
        /// Thumbnails the user removed are kept here, counted into the page offset and checked so
        /// they are not added again.
        /// </summary>
        private List<GameThumbnailViewModel> _removedGames;

        public RecommendedForYouGroupSource(Category category)
        {            
            _category = category;
            _client = new GameStoreClientEx(ServiceLocator.AccountService);
            _removedGames = new List<GameThumbnailViewModel>();
        }

        protected override async Task<System.Collections.Generic.IList<GameThumbnailViewModel>> LoadMoreItemsOverrideAsync(CancellationToken c, int count)
        {
            Category category = _category;
            // For example, with count 10, 9 shown and 1 removed give page 10 and server page 2;
            // the game already held from page 2 is then filtered out.
            int page = this.Count + _removedGames.Count; //Client side page is different with GameStoreClient request page.
            int gcPage = 1;
            if (page > 0)
                gcPage = page / count + 1;

            IEnumerable<Game> games;
            try
            {
                // Filter arguments are left null, sorting is by rating and the expiry type covers
                // all; page index and size come from the calculation above.
                IGameStoreResponse<IEnumerable<Game>> response = await _client.GetRecommendedGamesAsync(null, null, null, null, GameSorts.Rating,null, Ixtelin.GameStore.Models.ExpireTimeTypes.All, true, true, 0, gcPage, count);

                if (response.Status != GameStoreResponseStatuses.Success)
                    throw new Exception(string.Format("[GetRecommendedGamesAsync] failed, status: [{0}]", response.Status));

                games = response.Data;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[Latest] load more [{0}] failed: {1}", category.Title, ex));
                throw;
            }

            var gameVMs = new List<GameThumbnailViewModel>();
            // A null payload ends paging and returns an empty batch.
            if (games == null)
            {
                _hasMoreItems = false;
                return gameVMs;
            }

            // Compared before duplicates are filtered, so a full page whose games were all already
            // shown still allows another load.
            _hasMoreItems = games.Count() == count;
            foreach (Game game in games)
            {
                if (!this.Any(p => p.Game.ID == game.ID) && !_removedGames.Any(p => p.Game.ID == game.ID))
                {
                    gameVMs.Add(new GameThumbnailViewModel(game));
                }
            }
   
            return gameVMs;
        }              

        protected override void OnReset()
        {
            base.OnReset();

            _hasMoreItems = true;
        }

        protected override bool HasMoreItemsOverride()
        {
            return _hasMoreItems;
        }

        protected override void OnRemoved(GameThumbnailViewModel item)
        {
            _removedGames.Add(item);
        }
    }
}
