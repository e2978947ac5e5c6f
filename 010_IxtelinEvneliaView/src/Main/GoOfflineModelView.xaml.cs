/*
 * The constructor only loads this control's XAML; no other logic lives here.
 */
namespace Ixtelin.Evnelia.View.Main
{
    using System.Windows.Controls;

    public partial class GoOfflineModelView : UserControl
    {
        public GoOfflineModelView()
        {
            InitializeComponent();
        }
    }
}
