/*
 * Code-behind for a user control; its constructor only loads the control's XAML-defined layout.
 */
namespace Ixtelin.Evnelia.View.Utilities
{
    using System.Windows.Controls;

    public partial class UnlinkAndSwitchCloudTipView : UserControl
    {
        public UnlinkAndSwitchCloudTipView()
        {
            InitializeComponent();
        }
    }
}
