/*
 * Code-behind that only loads the control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class LatestGamesView : UserControl
    {
        public LatestGamesView()
        {
            InitializeComponent();
        }
    }
}
