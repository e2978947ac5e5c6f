/*
 * Feeds an incrementally loading list with every promotion that matches the current filter. The
 * promotions come from one request and are turned into GameEx items for display. Each load builds
 * a new client from the account service and asks for all promotions. On the first load it also
 * fetches the server time and stores it on the parent view model. The parent's ErrorKey is how a
 * failure is reported, and _hasMoreItems stops further paging after one load until OnReset re-arms
 * it.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Ixtelin.GameStore.Models;
    using Ixtelin.GameStore;
    using Ixtelin.Evnelia.Services.GameStore;
    using Ixtelin.Evnelia.Services;
    public class AllPromotionSource : Ixtelin.Evnelia.Toolkit.Controls.IncrementalLoadingSource<GameEx>
    {
        /// <summary>
        /// Owner view model; it receives the error key and caches the server time fetched here.
        /// </summary>
        private VMAllPromotions _parent;

        public const string FilterPropertyName = "Filter";
        private PromotionFilters _filter;

        public AllPromotionSource(VMAllPromotions parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Passed unchanged to each promotion request; the setter notifies only when the value
        /// actually changes.
        /// </summary>
        public PromotionFilters Filter
        {
            get { return _filter; }
            set
            {
                if (_filter == value)
                {
                    return;
                }

                _filter = value;
                NotifyOfPropertyChange(FilterPropertyName);
            }
        }

        /// <summary>
        /// Starts true so the first load runs; a completed load sets it false, so the list loads
        /// once per reset.
        /// </summary>
        private bool _hasMoreItems = true;

        protected override async Task<IList<GameEx>> LoadMoreItemsOverrideAsync(CancellationToken c, int count)
        {
            IEnumerable<Game> promotions;

            try
            {
                // Set before any request so that a failure with no status of its own, such as a
                // thrown network error, leaves the generic exception key for the view.
                _parent.ErrorKey = GameStoreController.GetErrorMessageKey(GameStoreResponseStatuses.Exception);

                var client = new GameStoreClientEx(ServiceLocator.AccountService);

                var response = await client.GetAllPromotionsAsync(_filter);
                if (response.Status != GameStoreResponseStatuses.Success)
                {
                    _parent.ErrorKey = GameStoreController.GetErrorMessageKey(response.Status);
                    throw new Exception(string.Format("[AllPromotionSource] [GetAllPromotionsAsync] failed, status: [{0}]", response.Status));
                }

                // DateTime.MinValue marks the time as never fetched, so the server time is
                // requested only while the parent still holds that value.
                if (_parent.CurrentServerTime == DateTime.MinValue)
                {
                    var updateServerTimeResponse = await client.UpdateServerTimeAsync(false);
                    if (updateServerTimeResponse.Status != GameStoreResponseStatuses.Success)
                    {
                        _parent.ErrorKey = GameStoreController.GetErrorMessageKey(updateServerTimeResponse.Status);
                        throw new Exception(string.Format("[AllPromotionSource] [UpdateServerTimeAsync] failed, status: [{0}]", updateServerTimeResponse.Status));
                    }

                    _parent.CurrentServerTime = client.GetServerTime();
                }

                promotions = response.Data;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[AllPromotions] load more game failed: {0}", ex), null, false);
                // Logged and rethrown so the loading base class sees the failure; ErrorKey was
                // already set above.
                throw;
            }

            var result = new List<GameEx>();
            // A null result counts as an empty page and also ends paging.
            if (promotions == null)
            {
                _hasMoreItems = false;
                return result;
            }

            _hasMoreItems = false;

            foreach (var game in promotions)
            {
                result.Add(GameStoreController.Transform(game, true));
            }

            return result;
        }
        
        #region Override

        /// <summary>
        /// Re-arms paging so the next load after a reset fetches promotions again.
        /// </summary>
        protected override void OnReset()
        {
            base.OnReset();
            _hasMoreItems = true;
        }

        protected override bool HasMoreItemsOverride()
        {
            return _hasMoreItems;
        }

        #endregion
    }
}
