using System;
using System.Windows.Media.Imaging;

namespace Ixtelin.Evnelia.ViewModel.Commons
{
    /// <summary>
    /// Include the croped image if users successfully finished the operation or a bool value if cancelled by users.
    /// </summary>
    public class CropImageEventArgs : EventArgs
    {
        #region Data Members

        public bool IsCanceled { get; private set; }

        /// <summary>
        /// Croped image content as view model.
        /// </summary>
        public BitmapSource CropedImageSource { get; set; }

        #endregion

        #region Constructror

        public CropImageEventArgs(bool isCanceled, BitmapSource cropedImageSource)
        {
            this.IsCanceled = isCanceled;
            this.CropedImageSource = cropedImageSource;
        }

        #endregion
    }
}
