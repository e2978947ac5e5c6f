/*
 * Clicking anywhere on this notice closes the modal window that shows it, and clicking a hyperlink
 * in it opens the link's address outside the app.
 */
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.GameStore;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class LegalNotice : UserControl
    {
        public LegalNotice()
        {
            this.InitializeComponent();
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The DataContext is passed as the view model to close. The `as` cast gives null when
            // it does not implement IBaseViewModel.
            ViewModelLocator.MainWindowVM.CloseModalWindow(this.DataContext as Ixtelin.WPF.Library.MVVM.IBaseViewModel);
        }

        private void OnHyperLinkClick(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            if (link == null)
            {
                return;
            }
            try
            {
                Process.Start(link.NavigateUri.OriginalString);
            }
            catch (Exception ex)
            {
                // Any exception from Process.Start is caught and logged with the URI, so a link
                // that fails to open leaves the notice open.
                Ixtelin.Evnelia.Services.UtilityHelper.PrintLog(string.Format("[GameStore] navigate failed:{0} ,{1}" , link.NavigateUri, ex), null, false);
            }
        }
    }
}
