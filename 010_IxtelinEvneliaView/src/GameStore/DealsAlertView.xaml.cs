/*
 * Shows a deals-alert dialog that closes when the user clicks it outside the Border, and switches
 * between two feedback panels chosen in a ComboBox. The view model is taken from DataContext and
 * is closed through the main window's view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.Evnelia.Services;

namespace Ixtelin.Evnelia.View.GameStore
{
    /// <summary>
    /// Interaction logic for DealsAlertView.xaml
    /// </summary>
    public partial class DealsAlertView : UserControl
    {
        public DealsAlertView()
        {
            this.InitializeComponent();
            // The cover panel starts hidden, so only the price panel shows at first.
            this.coverFeedbackGrid.Visibility = Visibility.Hidden;
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            VMDealsAlert vm = this.DataContext as VMDealsAlert;
            if (vm != null)
            {
                // Closing goes through the main window's view model, which receives this dialog's
                // view model.
                ViewModel.ViewModelLocator.MainWindowVM.CloseModalWindow(vm);
            }
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it bubbling to UserControl_MouseDown, so clicks
            // inside the Border do not close the dialog.
            e.Handled = true;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire during InitializeComponent, before the named grids are
            // assigned, so the handler does nothing until both exist.
            if(this.priceFeedbackGrid == null || this.coverFeedbackGrid == null)
                return;

            VMDealsAlert vm = this.DataContext as VMDealsAlert;
            if (vm != null)
            {
                // Switching panels clears any error left from the previous panel.
                vm.ErrorMessage = null;// clear error message
            }

            ComboBox comboBox = sender as ComboBox;
            // Index 0 shows the price panel and index 1 the cover panel; any other index leaves
            // both panels as they are.
            if (comboBox.SelectedIndex == 0)
            {
                this.priceFeedbackGrid.Visibility = Visibility.Visible;
                this.coverFeedbackGrid.Visibility = Visibility.Hidden;
            }
            else if (comboBox.SelectedIndex == 1)
            {
                this.priceFeedbackGrid.Visibility = Visibility.Hidden;
                this.coverFeedbackGrid.Visibility = Visibility.Visible;
            }
            
        }

        private void radiobtnDislike_Checked(object sender, RoutedEventArgs e)
        {
            (sender as RadioButton).Checked -= radiobtnDislike_Checked;
            radiobtnLike.IsChecked = false;
        }
    }
}
