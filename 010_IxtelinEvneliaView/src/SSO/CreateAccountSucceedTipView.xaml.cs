/*
 * Code-behind whose only work is loading the control's XAML via InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.SSO
{
    using System.Windows.Controls;

    public partial class CreateAccountSucceedTipView : UserControl
    {
        public CreateAccountSucceedTipView()
        {
            InitializeComponent();
        }
    }
}
