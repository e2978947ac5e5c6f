/*
 * The constructor only loads this control's XAML via InitializeComponent; nothing else runs.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class ComparePricesView : UserControl
    {
        public ComparePricesView()
        {
            InitializeComponent();
        }
    }
}
