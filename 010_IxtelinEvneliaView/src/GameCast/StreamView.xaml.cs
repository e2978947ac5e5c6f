/*
 * Code-behind that only loads the control's XAML through InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.GameCast
{
    using System.Windows.Controls;

    public partial class StreamView : UserControl
    {
        public StreamView()
        {
            this.InitializeComponent();
        }
    }
}
