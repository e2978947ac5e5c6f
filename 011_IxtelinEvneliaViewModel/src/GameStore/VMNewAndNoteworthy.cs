/*
 * New and noteworthy group that inherits all game-group behaviour and supplies its own static
 * games cache, shared by every instance.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    using System.Collections.ObjectModel;

    using Ixtelin.GameStore.Models;

    public class VMNewAndNoteworthy : VMLatestGameGroup
    {
        private static ObservableCollection<Game> _gamesCache = new ObservableCollection<Game>();

        public override ObservableCollection<Game> GetGamesCache()
        {
            return _gamesCache;
        }
    }
}
