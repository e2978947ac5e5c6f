/*
 * Code-behind whose only work is loading the control's XAML via InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.Settings
{
    using System.Windows.Controls;

    public partial class NewUpdateTipView : UserControl
    {
        public NewUpdateTipView()
        {
            InitializeComponent();
        }
    }
}
