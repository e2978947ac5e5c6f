/*
 * Turns a store answer listing a bundle's deals into a BundleInfo for display. InnerBundleGameList
 * carries the bundle and its items as InnerDeal records. ToBundleInfo passes each of them through
 * the shared ToGame step, which also sets the game's best deal.
 */
using System.Collections.ObjectModel;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// A bundle and the games it holds.
    /// </summary>
    public class BundleInfo : ObservableObject
    {
        private Game _bundle;
        public Game Bundle { get { return _bundle; } set { Set(ref _bundle, value); } }

        private ObservableCollection<Game> _games = new ObservableCollection<Game>();
        public ObservableCollection<Game> Games { get { return _games; } set { Set(ref _games, value); } }
    }

    internal class InnerBundleGameList : InnerGameStoreListResult<InnerDeal>
    {
        public InnerDeal Bundle { get; set; }

        public BundleInfo ToBundleInfo()
        {
            var bundleInfo = new BundleInfo();
            if (Bundle != null)
            {
                bundleInfo.Bundle = ToGame(Bundle);
            }
            // A null item list leaves Games as the empty collection created with the object, never
            // null.
            if (Items != null)
            {
                Items.ForEach(p => bundleInfo.Games.Add(ToGame(p)));
            }
            return bundleInfo;
        }

        private static Game ToGame(InnerDeal item)
        {
            Game game = item.ToGame();
            game.BestDeal = Game.GetBestDeal(item.ToDeal(), game.Deals);
            return game;
        }
    }
}
