/*
 * Markup-only control; the constructor just loads its XAML through InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.Utilities
{
    using System.Windows.Controls;

    public partial class SyncingGameSaveTipView : UserControl
    {
        public SyncingGameSaveTipView()
        {
            InitializeComponent();
        }
    }
}
