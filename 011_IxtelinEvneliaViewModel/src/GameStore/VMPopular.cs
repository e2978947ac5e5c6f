/*
 * Popular games group whose only change from the base group is a private static games cache,
 * shared by all instances of this class.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    using System.Collections.ObjectModel;

    using Ixtelin.WPF.Library.MVVM.Command;
    using Ixtelin.GameStore.Models;

    public class VMPopular : VMLatestGameGroup
    {
        private static ObservableCollection<Game> _gamesCache = new ObservableCollection<Game>();

        public override ObservableCollection<Game> GetGamesCache()
        {
            return _gamesCache;
        }
    }
}
