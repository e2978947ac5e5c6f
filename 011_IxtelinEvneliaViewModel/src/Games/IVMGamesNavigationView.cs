using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Evnelia.ViewModel.Games
{
    /// <summary>
    /// Define the required functions for VMGamesNavigation.
    /// </summary>
    public interface IVMGamesNavigationView
    {
        /// <summary>
        /// Navigate to target.
        /// </summary>
        /// <param name="target"></param>
        void NavigateTo(GamesNavigationType target);
    }
}
