/*
 * Recommended group with its own static games cache shared across instances; its More action is
 * always enabled and sends the store to the dedicated recommended view.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    using System.Collections.ObjectModel;

    using Ixtelin.WPF.Library.MVVM.Command;
    using Ixtelin.GameStore.Models;

    public class VMRecommendedForYou : VMLatestGameGroup
    {
        private static ObservableCollection<Game> _gamesCache = new ObservableCollection<Game>();

        public override ObservableCollection<Game> GetGamesCache()
        {
            return _gamesCache;
        }
        
        /// <summary>
        /// Replaces the base More behaviour by navigating through the store controller to the
        /// recommended view.
        /// </summary>
        public override void More()
        {
            GameStoreController.NavigateToView(ViewModelLocator.GameStoreRecommendedVM);
        }

        public override bool CanMore()
        {
            return true;
        }
    }
}
