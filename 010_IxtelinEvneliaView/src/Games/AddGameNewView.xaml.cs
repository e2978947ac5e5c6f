/*
 * Ties the add-game control to VMAddGameNew: Loaded captures the view model and registers this
 * view, Unloaded unregisters and drops it, and palette clicks in between set the cover background
 * colour.
 */
namespace Ixtelin.Evnelia.View.Games
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Ixtelin.Evnelia.ViewModel;
    using Ixtelin.Evnelia.ViewModel.Games;

    /// <summary>
    /// Adds a game by hand: VMAddGameNew asks this view (IAddGameView) for the file to add.
    /// </summary>
    public partial class AddGameNewView : UserControl, IAddGameView
    {
        private VMAddGameNew _vm;

        public AddGameNewView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The dialog filters to executables and shortcuts and opens in Program Files; on cancel
        /// the path is null and false is returned.
        /// </summary>
        public bool BrowseGame(out string path)
        {
            FileDialogResult result = FileDialogService.ShowOpenFileDialog(
                "Games (*.exe,*.lnk,*.url)|*.exe;*.lnk;*.url",
                "*.exe",
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            path = result.IsValid ? result.FileName : null;
            return result.IsValid;
        }

        private void AddGameNewView_Loaded(object sender, RoutedEventArgs e)
        {
            this._vm = this.DataContext as VMAddGameNew;
            if (this._vm != null)
            {
                this._vm.ViewLoaded(this);
            }
        }

        private void AddGameNewView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this._vm != null)
            {
                this._vm.ViewUnloaded();
                // Clearing the field stops palette clicks from reaching the old view model after
                // unload.
                this._vm = null;
            }
        }

        private void PaletteColor_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as FrameworkElement;
            // Only senders whose data context is a Color count; any other click is ignored.
            if (this._vm != null && button != null && button.DataContext is Color)
            {
                this._vm.SetCoverBackgroundColor((Color)button.DataContext);
            }
        }
    }
}
