/*
 * Code-behind buttons of the game box: add and edit open modal windows through ViewModelLocator's
 * main window view model, and boost and restore await VMGameBox's async operations.
 */
namespace Ixtelin.Evnelia.View.Games
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel;
    using Ixtelin.Evnelia.ViewModel.Games;

    /// <summary>
    /// The game box: the games list, launching, boost and restore, and the add/edit game dialogs.
    /// </summary>
    public partial class GameBoxView : UserControl
    {
        public GameBoxView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read from DataContext on every use, so each handler sees the current view model or null.
        /// </summary>
        private VMGameBox VM
        {
            get { return this.DataContext as VMGameBox; }
        }

        private void AddGame_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.MainWindowVM.ShowModalWindow(ViewModelLocator.AddGameVM, true);
        }

        private void EditGame_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.VM;
            // Editing needs a selected game; without one the click does nothing.
            if (vm == null || vm.CurrentSelectedGame == null)
            {
                return;
            }

            var editGameVM = ViewModelLocator.EditGameVM;
            // The shared EditGameVM is pointed at the selected game before the modal opens, so it
            // shows that game.
            editGameVM.EditGame = vm.CurrentSelectedGame;
            ViewModelLocator.MainWindowVM.ShowModalWindow(editGameVM, true);
        }

        private async void Boost_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.VM;
            if (vm != null)
            {
                await vm.StartBoostAsync(true, false, false);
            }
        }

        private async void Restore_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.VM;
            if (vm != null)
            {
                await vm.StartRestoreAsync(true, false, false);
            }
        }
    }
}
