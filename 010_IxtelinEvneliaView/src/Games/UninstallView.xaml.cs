/*
 * Code-behind that only loads the control's XAML through InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.Games
{
    using System.Windows.Controls;

    public partial class UninstallView : UserControl
    {
        public UninstallView()
        {
            InitializeComponent();
        }
    }
}
