/*
 * Only the constructor exists, and it just loads the control's XAML markup.
 */
namespace Ixtelin.Evnelia.View.GameCast
{
    using System.Windows.Controls;

    public partial class RecordingsView : UserControl
    {
        public RecordingsView()
        {
            this.InitializeComponent();
        }
    }
}
