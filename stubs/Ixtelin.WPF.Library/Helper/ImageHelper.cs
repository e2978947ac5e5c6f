// Stand-in for Ixtelin.WPF.Library's ImageHelper: loads image files into frozen bitmaps (WPF only), read fully so the file stays free.
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Ixtelin.WPF.Library.Helper
{
    public static class ImageHelper
    {
        public static BitmapSource CreateBitmapSource(string path, BitmapCacheOption cacheOption,
            BitmapCreateOptions createOptions = BitmapCreateOptions.None)
        {
            return Load(path, cacheOption, createOptions);
        }

        /// <summary>Loads the image scaled down (never up) to fit within width x height, keeping its aspect.</summary>
        public static BitmapSource CreateThumbnail(string path, int width, int height, BitmapCacheOption cacheOption,
            BitmapCreateOptions createOptions = BitmapCreateOptions.None)
        {
            BitmapSource source = Load(path, cacheOption, createOptions);
            double scale = Math.Min(1.0, Math.Min(width / (double)source.PixelWidth, height / (double)source.PixelHeight));
            if (scale >= 1.0)
            {
                return source;
            }
            var thumbnail = new TransformedBitmap(source, new ScaleTransform(scale, scale));
            thumbnail.Freeze();
            return thumbnail;
        }

        private static BitmapSource Load(string path, BitmapCacheOption cacheOption, BitmapCreateOptions createOptions)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = cacheOption;
            image.CreateOptions = createOptions;
            image.StreamSource = new MemoryStream(File.ReadAllBytes(path));
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
