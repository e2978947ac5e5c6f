/*
 * Forwards the control's load and unload events to its data context, handing itself to ViewLoad
 * and calling ViewUnload, but only when that context is a VMCortexUpdateNotification.
 */
using Ixtelin.Evnelia.ViewModel.Main;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Main
{
    public partial class CortexUpdateTipView : UserControl
    {
        public CortexUpdateTipView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The as-cast gives null for a missing or other DataContext, so the event then does
            // nothing.
            VMCortexUpdateNotification viewModel = DataContext as VMCortexUpdateNotification;
            if (viewModel != null)
            {
                viewModel.ViewLoad(this);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            VMCortexUpdateNotification viewModel = DataContext as VMCortexUpdateNotification;
            if (viewModel != null)
            {
                viewModel.ViewUnload();
            }
        }
    }
}
