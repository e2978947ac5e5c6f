/*
 * Overlay whose close button asks the main window view model to close the modal window showing
 * this control's data context, passed as IBaseViewModel or null.
 */
namespace Ixtelin.Evnelia.View.GameCast
{
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel;
    using Ixtelin.WPF.Library.MVVM;

    public partial class PreviewOverlayView : UserControl
    {
        public PreviewOverlayView()
        {
            this.InitializeComponent();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this.DataContext as IBaseViewModel);
        }
    }
}
