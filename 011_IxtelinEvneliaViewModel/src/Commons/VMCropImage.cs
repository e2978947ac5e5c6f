/*
 * The caller sets the minimum frame size, title and source image, subscribes to CropImage, and
 * then waits for the view to answer through RaiseCropImageEvent or CancelCommand. Both routes meet
 * in OnCropImage, which raises CropImage with a cancelled flag and the image, then closes this
 * modal window through the main window view model. ShowCropImageFailedTip instead opens the dialog
 * view model with a failure message and leaves the crop window open.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.Commons
{
    /// <summary>
    /// Crops a picture (an avatar, a game cover) in a modal window: the view lets the user size a frame no smaller
    /// than ResizeMinWidth x ResizeMinHeight over CropImageSource and hands the cropped part back; CropImage tells the
    /// caller the result, or that the user cancelled.
    /// </summary>
    public class VMCropImage : BaseViewModel
    {
        #region ResizeMinWidth

        /// <summary>
        /// The name passed to RaisePropertyChanged; it must stay equal to the property's name, or
        /// bindings miss the change.
        /// </summary>
        public const string ResizeMinWidthPropertyName = "ResizeMinWidth";

        private double _resizeMinWidth;

        public double ResizeMinWidth
        {
            get { return _resizeMinWidth; }
            set
            {
                // PropertyChanged is raised only when the value really changes; setting the same
                // width again is silent.
                if (_resizeMinWidth != value)
                {
                    _resizeMinWidth = value;
                    RaisePropertyChanged(ResizeMinWidthPropertyName);
                }
            }
        }

        #endregion

        #region ResizeMinHeight

        public const string ResizeMinHeightPropertyName = "ResizeMinHeight";

        private double _resizeMinHeight;

        public double ResizeMinHeight
        {
            get { return _resizeMinHeight; }
            set
            {
                if (_resizeMinHeight != value)
                {
                    _resizeMinHeight = value;
                    RaisePropertyChanged(ResizeMinHeightPropertyName);
                }
            }
        }

        #endregion

        #region CropTitle

        public const string CropTitlePropertyName = "CropTitle";

        private string _cropTitle;

        public string CropTitle
        {
            get { return _cropTitle; }
            set
            {
                if (_cropTitle != value)
                {
                    _cropTitle = value;
                    RaisePropertyChanged(CropTitlePropertyName);
                }
            }
        }

        #endregion

        #region CropImageSource

        public const string CropImageSourcePropertyName = "CropImageSource";

        private BitmapSource _cropImageSource;

        public BitmapSource CropImageSource
        {
            get { return _cropImageSource; }
            set
            {
                // BitmapSource doesn't overload the operator, so this compares references: a new
                // bitmap with identical pixels still counts as a change.
                if (_cropImageSource != value)
                {
                    _cropImageSource = value;
                    RaisePropertyChanged(CropImageSourcePropertyName);
                }
            }
        }

        #endregion

        #region CancelCommand

        private RelayCommand _cancelCommand;

        public ICommand CancelCommand
        {
            get
            {
                // Created on first access and reused afterwards, so bindings always see the same
                // command.
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
                {
                    // Cancelling reports true with no image; the window still closes in
                    // OnCropImage.
                    OnCropImage(new CropImageEventArgs(true, null));
                }));
            }
        }

        #endregion

        public event EventHandler<CropImageEventArgs> CropImage;

        /// <summary>
        /// Hands the cropped picture to the caller and closes the window.
        /// </summary>
        public void RaiseCropImageEvent(BitmapSource cropedImageSource)
        {
            OnCropImage(new CropImageEventArgs(false, cropedImageSource));
        }

        public void ShowCropImageFailedTip()
        {
            VMDialogWindow dialogVM = ViewModelLocator.DialogWindowVM;
            // Show fills in only the caption and button text that are still null, so both texts
            // set here are kept.
            dialogVM.Caption = UtilityHelper.GetStringResources("InformationTitle");
            dialogVM.Content = UtilityHelper.GetStringResources("CropPictureFailedTip");
            dialogVM.Show();
        }

        private void OnCropImage(CropImageEventArgs e)
        {
            // The handler is read once into a local, so a subscriber leaving between the check and
            // the call can't cause a null call.
            EventHandler<CropImageEventArgs> handler = CropImage;
            if (handler != null)
            {
                handler(this, e);
            }
            // Runs after the handlers, so they see the crop window still open; it runs even when
            // nobody subscribed.
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);
        }
    }
}
