/*
 * Code-behind whose constructor only builds the control's XAML-defined content.
 */
namespace Ixtelin.Evnelia.View.VR
{
    using System.Windows.Controls;

    public partial class MediasGalleryView : UserControl
    {
        public MediasGalleryView()
        {
            this.InitializeComponent();
        }
    }
}
