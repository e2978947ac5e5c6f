using Ixtelin.GameStore.Models;
using Ixtelin.WPF.Library.MVVM;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// The screenshots and videos of a store game over the main window (ScreenshotsView), opened at
    /// DefaultSelectedValue or at the first one.
    /// </summary>
    public class VMScreenshots : BaseViewModel
    {
        private Game _game;

        public Game Game
        {
            get { return _game; }
            set { Set(() => Game, ref _game, value); }
        }

        private object _defaultSelectedValue;

        public object DefaultSelectedValue
        {
            get { return _defaultSelectedValue; }
            set { Set(() => DefaultSelectedValue, ref _defaultSelectedValue, value); }
        }
    }
}
