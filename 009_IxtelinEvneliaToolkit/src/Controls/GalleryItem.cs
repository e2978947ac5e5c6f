/*
 * Serves as the container the gallery generates for each entry, with its default style keyed to
 * this type so it can be styled apart from ListBoxItem.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// An implementation of <see cref="ListBoxItem"/> used in GalleryControl.
    /// </summary>
    public class GalleryItem : ListBoxItem
    {
        static GalleryItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GalleryItem), new FrameworkPropertyMetadata(typeof(GalleryItem)));
        }
    }
}
