using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Ixtelin.Evnelia.Toolkit.Helper
{
    public static class BitmapBitmapSource
    {
        /// <summary>
        /// A frozen 96-dpi snapshot of how element looks now (e.g. a web control shown as an image while it is hidden).
        /// </summary>
        public static BitmapSource TakeVisualPhoto(FrameworkElement element)
        {
            var width = (int)Math.Ceiling(element.ActualWidth);
            var height = (int)Math.Ceiling(element.ActualHeight);
            if (width <= 0 || height <= 0)
            {
                return null;
            }

            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
