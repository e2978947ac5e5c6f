/*
 * Code-behind whose only work is loading the control's XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class GetOldCouponView : UserControl
    {
        public GetOldCouponView()
        {
            InitializeComponent();
        }
    }
}
