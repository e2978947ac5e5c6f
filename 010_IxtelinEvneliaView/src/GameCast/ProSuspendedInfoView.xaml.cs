/*
 * The constructor only loads this control's XAML via InitializeComponent; nothing else runs here.
 */
namespace Ixtelin.Evnelia.View.GameCast
{
    using System.Windows.Controls;

    public partial class ProSuspendedInfoView : UserControl
    {
        public ProSuspendedInfoView()
        {
            this.InitializeComponent();
        }
    }
}
