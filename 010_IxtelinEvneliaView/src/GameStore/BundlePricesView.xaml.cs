/*
 * Code-behind whose only work is loading the control's XAML in the constructor.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class BundlePricesView : UserControl
    {
        public BundlePricesView()
        {
            InitializeComponent();
        }
    }
}
