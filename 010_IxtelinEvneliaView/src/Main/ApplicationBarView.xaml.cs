/*
 * Markup-only control; the constructor just loads its XAML through InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.Main
{
    using System.Windows.Controls;

    public partial class ApplicationBarView : UserControl
    {
        public ApplicationBarView()
        {
            InitializeComponent();
        }
    }
}
