/*
 * Code-behind with no logic beyond loading the control's XAML in the constructor.
 */
namespace Ixtelin.Evnelia.View.GameCast
{
    using System.Windows.Controls;

    public partial class RecordingViewerView : UserControl
    {
        public RecordingViewerView()
        {
            this.InitializeComponent();
        }
    }
}
