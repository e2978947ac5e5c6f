/*
 * Code-behind whose only work is loading the control's XAML via InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.Games
{
    using System.Windows.Controls;

    public partial class RemoteGameDetailView : UserControl
    {
        public RemoteGameDetailView()
        {
            InitializeComponent();
        }
    }
}
