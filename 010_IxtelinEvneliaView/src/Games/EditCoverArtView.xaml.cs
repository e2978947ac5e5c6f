/*
 * Code-behind for a WPF user control that only loads its XAML.
 */
namespace Ixtelin.Evnelia.View.Games
{
    using System.Windows.Controls;

    public partial class EditCoverArtView : UserControl
    {
        public EditCoverArtView()
        {
            InitializeComponent();
        }
    }
}
