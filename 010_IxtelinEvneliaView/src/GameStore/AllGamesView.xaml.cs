/*
 * Runs VMAllGames' UpdateSearchTipsCommand on every text change in the search box, but only when
 * the command allows it; another data context makes typing do nothing here.
 */
using System.Windows.Controls;
using Ixtelin.Evnelia.ViewModel.GameStore;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class AllGamesView : UserControl
    {
        public AllGamesView()
        {
            InitializeComponent();
        }

        private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            VMAllGames vm = DataContext as VMAllGames;
            if (vm != null && vm.UpdateSearchTipsCommand.CanExecute(null))
                vm.UpdateSearchTipsCommand.Execute(null);
        }
    }
}
