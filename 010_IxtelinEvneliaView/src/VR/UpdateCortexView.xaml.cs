/*
 * Forwards the control's Loaded and Unloaded events to ViewLoad and ViewUnload on a VMUpdateCortex
 * data context. With any other data context, or none, both events do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.ViewModel.VR;

namespace Ixtelin.Evnelia.View.VR
{
    public partial class UpdateCortexView : UserControl
    {
        public UpdateCortexView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The as cast yields null for other data-context types, and the check below skips
            // those.
            VMUpdateCortex dc = this.DataContext as VMUpdateCortex;
            if (dc != null)
            {
                dc.ViewLoad();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            VMUpdateCortex dc = this.DataContext as VMUpdateCortex;
            if (dc != null)
            {
                dc.ViewUnload();
            }
        }
    }
}
