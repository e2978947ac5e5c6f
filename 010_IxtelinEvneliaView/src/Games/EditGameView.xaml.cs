/*
 * Code-behind that only loads the control's XAML-defined layout at construction.
 */
namespace Ixtelin.Evnelia.View.Games
{
    using System.Windows.Controls;

    public partial class EditGameView : UserControl
    {
        public EditGameView()
        {
            InitializeComponent();
        }
    }
}
