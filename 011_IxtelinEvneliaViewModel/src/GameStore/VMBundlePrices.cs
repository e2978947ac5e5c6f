/*
 * Fills the compare-prices page of a bundle. Initlize shows the bundle's own deals at once from
 * the game it is given, then asks the server for the games in the bundle and publishes them as
 * Games. The base class's SetLoading wraps the request, and errors are only logged, leaving Games
 * null.
 */
using System;
using System.Collections.ObjectModel;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// The prices of a bundle and the games it holds: the compare-prices page of a game whose type is Bundle.
    /// </summary>
    public class VMBundlePrices : BaseVMComparePrice
    {
        private ObservableCollection<GameEx> _games;

        public VMBundlePrices(IGameStoreClientEx server)
            : base(server)
        {
            Index = 1;
        }

        public ObservableCollection<GameEx> Games
        {
            get { return _games; }
            private set
            {
                _games = value;
                RaisePropertyChanged("Games");
            }
        }

        public async void Initlize(GameEx bundle)
        {
            Game = bundle;
            // Cleared first so an earlier bundle's games and deals don't stay on screen while this
            // one loads, or when it has no source game.
            Games = null;
            Deals.Clear();
            if (bundle == null || bundle.SourceGame == null)
                return;

            // The bundle's own deals, as the compare-prices page shows a game's.
            if (bundle.SourceGame.Deals != null)
            {
                foreach (DealEx dealEx in GameStoreController.TransformDeals(bundle.SourceGame.Deals))
                {
                    Deals.Add(dealEx);
                }
            }

            await SetLoading(true);
            try
            {
                IGameStoreResponse<BundleInfo> response = await server.GetBundleInfoAsync(bundle.SourceGame.ID);
                // A true result from HandleResponse is treated as a failure here, and Games then
                // stays null.
                if (GameStoreController.HandleResponse(response, "GetBundleInfo failed", false))
                    return;

                // Built in full before being assigned, so the view gets a single Games change
                // notification.
                var games = new ObservableCollection<GameEx>();
                if (response.Data != null && response.Data.Games != null)
                    foreach (Game game in response.Data.Games)
                        games.Add(GameStoreController.Transform(game));
                Games = games;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [VMBundlePrices] Initlize failed.\r\n{0}", ex));
            }
            finally
            {
                // In finally so the loading state also clears on the early return and on
                // exceptions.
                await SetLoading(false);
            }
        }
    }
}
