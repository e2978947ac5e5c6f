/*
 * Lets the user drag a resizer over a displayed image, then hands the covered area as a cropped
 * bitmap to the view model taken from DataContext. On load the resizer is centred, and its
 * movement is limited to the image's on-screen rectangle. That rectangle is recomputed on resize
 * once an image is shown. Cropping first rescales the source to its displayed size, so the
 * resizer's coordinates, measured in display units, can be used directly as pixel coordinates.
 */
namespace Ixtelin.Evnelia.View.Commons
{
    using System.IO;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CropImageView.xaml
    /// </summary>
    public partial class CropImageView : UserControl
    {
        #region Private Members
        Ixtelin.Evnelia.ViewModel.Commons.VMCropImage _vm;
        #endregion
        public CropImageView()
        {
            InitializeComponent();
            Loaded += EditGameCoverView_Loaded;
            SizeChanged += EditGameCoverView_SizeChanged;
        }

        
        
        #region Event Handlers
        private void EditGameCoverView_Loaded(object sender, RoutedEventArgs e)
        {
            Canvas.SetLeft(this.resizer, (this.gridHost.ActualWidth - this.resizer.ActualWidth) / 2);
            Canvas.SetTop(this.resizer, (this.gridHost.ActualHeight - this.resizer.ActualHeight) / 2);
            // Taken at load time rather than in the constructor. Crop results and failure tips
            // both go through this reference.
            _vm = this.DataContext as Ixtelin.Evnelia.ViewModel.Commons.VMCropImage;
            SetLimitBound();
            Ixtelin.Evnelia.Services.System.PlaySoundService.PlaySoundAsync(Ixtelin.Evnelia.Model.System.SoundType.OKClick);
        }

        private void EditGameCoverView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.imgSelectedImage.Source != null)
            {
                SetLimitBound();
            }            
        }

        private void SetLimitBound()
        {
            // The image's top-left corner in canvas coordinates, together with its rendered size,
            // gives the bounds the resizer may move within.
            var point = imgSelectedImage.TransformToVisual(cvsHost).Transform(new Point(0, 0));
            resizer.LimitBound = new Rect(point.X, point.Y, imgSelectedImage.ActualWidth, imgSelectedImage.ActualHeight);
        }

        private void CropImage_Click(object sender, RoutedEventArgs e)
        {
            // The resizer's top-left corner relative to the image, later truncated to whole units
            // for the crop rectangle.
            var point = this.resizer.TransformToVisual(imgSelectedImage).Transform(new Point(0, 0));
            // Trims one unit when the truncated size still exceeds the image. For example, a
            // resizer 300 wide over an image 299.6 wide gives 299, so the rectangle fits the
            // decoded bitmap.
            var actualWidth = (int)resizer.ActualWidth > imgSelectedImage.ActualWidth ? (int)resizer.ActualWidth - 1 : (int)resizer.ActualWidth;
            var actualheight = (int)resizer.ActualHeight > imgSelectedImage.ActualHeight ? (int)resizer.ActualHeight - 1 : (int)resizer.ActualHeight;
            
            Int32Rect cropArea = new Int32Rect((int)point.X, (int)point.Y, actualWidth, actualheight);
            BitmapImage img = this.imgSelectedImage.Source as BitmapImage;
            // Any exception while encoding, decoding or cropping shows the failure tip instead of
            // returning a result.
            try
            {
                BitmapImage decodedBitmapImage = new BitmapImage();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(img));
                    encoder.Save(memoryStream);

                    decodedBitmapImage.BeginInit();
                    decodedBitmapImage.StreamSource = memoryStream;
                    // Setting both decode sizes scales the bitmap to exactly the displayed size,
                    // so the crop coordinates map one to one onto pixels.
                    decodedBitmapImage.DecodePixelWidth = (int)this.imgSelectedImage.ActualWidth;
                    decodedBitmapImage.DecodePixelHeight = (int)this.imgSelectedImage.ActualHeight;
                    decodedBitmapImage.EndInit();

                    using (MemoryStream memoryStream2 = new MemoryStream())
                    {
                        PngBitmapEncoder encoder2 = new PngBitmapEncoder();
                        encoder2.Frames.Add(BitmapFrame.Create(decodedBitmapImage));
                        encoder2.Save(memoryStream2);

                        // The crop is taken from the rescaled bitmap, not the original source, and
                        // is then passed to the view model.
                        CroppedBitmap cbmp = new CroppedBitmap(decodedBitmapImage, cropArea);
                        _vm.RaiseCropImageEvent(cbmp);
                    }
                }
            }
            catch
            {
                _vm.ShowCropImageFailedTip();
            }
        }
        #endregion
    }
}
