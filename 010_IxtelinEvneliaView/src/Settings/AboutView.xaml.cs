/*
 * Code-behind that only loads the control's XAML through InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.Settings
{
    using System.Windows.Controls;

    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
