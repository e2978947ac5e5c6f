/*
 * Code-behind that only loads the control's XAML through InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.GameCast
{
    using System.Windows.Controls;

    public partial class CaptureView : UserControl
    {
        public CaptureView()
        {
            this.InitializeComponent();
        }
    }
}
