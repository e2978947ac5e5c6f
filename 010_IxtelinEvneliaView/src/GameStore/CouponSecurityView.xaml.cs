/*
 * Markup-only control; the constructor just loads its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class CouponSecurityView : UserControl
    {
        public CouponSecurityView()
        {
            InitializeComponent();
        }
    }
}
