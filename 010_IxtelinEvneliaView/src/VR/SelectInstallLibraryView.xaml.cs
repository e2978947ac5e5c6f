/*
 * Code-behind that only loads this view's XAML-defined content.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.VR
{
    public partial class SelectInstallLibraryView : UserControl
    {
        public SelectInstallLibraryView()
        {
            InitializeComponent();
        }
    }
}
