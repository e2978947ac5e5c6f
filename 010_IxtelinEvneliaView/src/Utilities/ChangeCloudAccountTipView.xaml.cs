/*
 * The constructor only loads this control's XAML via InitializeComponent; nothing else runs here.
 */
namespace Ixtelin.Evnelia.View.Utilities
{
    using System.Windows.Controls;

    public partial class ChangeCloudAccountTipView : UserControl
    {
        public ChangeCloudAccountTipView()
        {
            InitializeComponent();
        }
    }
}
