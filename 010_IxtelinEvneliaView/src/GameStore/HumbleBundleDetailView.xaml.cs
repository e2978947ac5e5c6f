/*
 * The constructor only loads this control's XAML; no other logic lives here.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class HumbleBundleDetailView : UserControl
    {
        public HumbleBundleDetailView()
        {
            InitializeComponent();
        }
    }
}
