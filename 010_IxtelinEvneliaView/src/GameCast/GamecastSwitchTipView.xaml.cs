/*
 * Markup-only control; the constructor just loads its XAML through InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.GameCast
{
    using System.Windows.Controls;

    public partial class GamecastSwitchTipView : UserControl
    {
        public GamecastSwitchTipView()
        {
            this.InitializeComponent();
        }
    }
}
