/*
 * Code-behind whose only work is loading the control's XAML through InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.Community
{
    using System.Windows.Controls;

    public partial class ShareFileBalloonTipView : UserControl
    {
        public ShareFileBalloonTipView()
        {
            this.InitializeComponent();
        }
    }
}
