/*
 * Crops a cover image for the cover-art editor. Crop scales CoverSource to fit a 494 by 278 box
 * with its aspect ratio kept and cuts the requested rectangle on a worker thread. It stores the
 * result in CropedCoverSource and closes the modal window whether or not it succeeded. Listeners
 * get the result only when the view unloads: OnViewUnloaded raises Closed with CropedCoverSource,
 * so a cancelled dialog reports any earlier crop or no crop at all.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.Games
{
	public class VMCropCoverArt : BaseViewModel
	{
		#region Game
		public const string GamePropertyName = "Game";
		private Game _game;

		public Game Game
		{
			get
			{
				return _game;
			}

			set
			{
				if (_game != value)
				{
					_game = value;
					RaisePropertyChanged(GamePropertyName);
				}
			}
		}
		#endregion

		#region CoverSource
		public const string CoverSourcePropertyName = "CoverSource";
		private BitmapSource _coverSource;

		public BitmapSource CoverSource
		{
			get
			{
				return _coverSource;
			}

			set
			{
				if (_coverSource != value)
				{
					_coverSource = value;
					RaisePropertyChanged(CoverSourcePropertyName);
				}
			}
		}
		#endregion

		#region CropedCoverSource
		public const string CropedCoverSourcePropertyName = "CropedCoverSource";
		private BitmapSource _cropedCoverSource;

		public BitmapSource CropedCoverSource
		{
			get
			{
				return _cropedCoverSource;
			}

			set
			{
				if (_cropedCoverSource != value)
				{
					_cropedCoverSource = value;
					RaisePropertyChanged(CropedCoverSourcePropertyName);
				}
			}
		}
		#endregion

		#region CropCommand
		private RelayCommand<Rect> _cropCommand;

		public ICommand CropCommand
		{
			get
			{
				return _cropCommand ?? (_cropCommand = new RelayCommand<Rect>(Crop, CanCrop));
			}
		}

		public async void Crop(Rect rect)
		{
			if (!CanCrop(rect))
			{
				return;
			}

			var src = CoverSource;
			const int maxCropWidth = 494;
			const int maxCropHeight = 278;

			var tmpWidth = maxCropWidth;
			var tmpHeight = maxCropHeight;

			// The ratio picks which side fills the box. A 1000 by 500 image has ratio 2, wider
			// than 494/278, so the width stays 494 and the height becomes ceil(494 / 2) = 247. An
			// 800 by 600 image keeps height 278 and gets width ceil(278 × 4/3) = 371.
			var ratio = (double)src.Width / (double)src.Height;
			if ((((double)maxCropWidth) / (double)maxCropHeight) >= ratio)
			{
				tmpHeight = maxCropHeight;
				tmpWidth = (int)Math.Ceiling(tmpHeight * ratio);
			}
			else
			{
				tmpWidth = maxCropWidth;
				tmpHeight = (int)Math.Ceiling(tmpWidth / ratio);
			}

			try
			{
				if (!src.IsFrozen)
				{
					// The source is frozen so the worker thread started below may read it; an
					// unfrozen bitmap belongs to the thread that created it.
					src.Freeze();
				}

				var task = Task.Run(() =>
				{
					using (var stream = new MemoryStream())
					{
						// 转为PngBitmapEncoder
						new PngBitmapEncoder
						{
							Frames = { BitmapFrame.Create(src) }
						}.Save(stream);
						stream.Seek(0, SeekOrigin.Begin);

						var tmpImage = new BitmapImage();
						tmpImage.BeginInit();
						tmpImage.CreateOptions = BitmapCreateOptions.None;
						// OnLoad decodes the whole image during EndInit, before the using block
						// disposes the stream.
						tmpImage.CacheOption = BitmapCacheOption.OnLoad;
						tmpImage.StreamSource = stream;
						// Decoding at the box size puts the crop rectangle in the coordinates of
						// the scaled image, not of the original pixels.
						tmpImage.DecodePixelWidth = tmpWidth;
						tmpImage.DecodePixelHeight = tmpHeight;
						tmpImage.EndInit();

						// Width and height are clipped to the scaled image's edge; a rectangle at
						// left 400 with width 200 on a 494-wide image becomes 94 wide.
						var r = new CroppedBitmap(tmpImage, new Int32Rect(
							(int)rect.Left,
							(int)rect.Top,
							(int)Math.Min(rect.Width, tmpWidth - rect.Left),
							(int)Math.Min(rect.Height, tmpHeight - rect.Top)));
						// Frozen so the bitmap created on the worker thread can be used by
						// bindings on the UI thread.
						r.Freeze();

						return r;
					}
				});
				CropedCoverSource = await task;
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("Crop failed: {0}", ex), null, true);
				ShowCropImageFailedTip();
			}

			// Reached after both success and failure; on failure CropedCoverSource keeps its
			// previous value.
			Close();
		}

		public bool CanCrop(Rect rect)
		{
			// Pixel sizes are checked here, while Crop computes its ratio from Width and Height in
			// device-independent units.
			if (CoverSource == null || CoverSource.PixelWidth <= 0 || CoverSource.PixelHeight <= 0)
			{
				return false;
			}

			return (rect.Top >= 0) && (rect.Left >= 0) && (rect.Width > 0) && (rect.Height > 0);
		}
		#endregion

		#region CancelCommand
		private RelayCommand _cancelCommand;

		public ICommand CancelCommand
		{
			get
			{
				return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, CanCancel));
			}
		}

		public void Cancel()
		{
			Close();
		}

		public bool CanCancel()
		{
			return true;
		}
		#endregion

		#region Closed
		public event EventHandler<CropCoverArtCloseEventArgs> Closed;

		private void RaiseClosed(CropCoverArtCloseEventArgs e)
		{
			// Copying the delegate first keeps a handler removed between the null check and the
			// call from causing a null call.
			var handler = Closed;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void RaiseClosed()
		{
			RaiseClosed(new CropCoverArtCloseEventArgs { IsCroped = false });
		}

		private void RaiseClosed(BitmapSource cropedImage)
		{
			// IsCroped is true exactly when an image is passed, so a null CropedCoverSource
			// reports no crop.
			RaiseClosed(new CropCoverArtCloseEventArgs { IsCroped = (cropedImage != null), CropedImage = cropedImage });
		}
		#endregion

		#region Init
		public VMCropCoverArt()
		{
		}

		public void OnViewLoaded()
		{
		}

		public void OnViewUnloaded()
		{
			RaiseClosed(CropedCoverSource);
		}
		#endregion

		#region View
		private void Close()
		{
			ViewModelLocator.MainWindowVM.CloseModalWindow(this);
		}

		private void ShowCropImageFailedTip()
		{
			var dialogVM = ViewModelLocator.DialogWindowVM;
			dialogVM.Caption = UtilityHelper.GetStringResources("InformationTitle");
			dialogVM.Content = UtilityHelper.GetStringResources("CropPictureFailedTip");
			dialogVM.Show();
		}
		#endregion
	}

	public class CropCoverArtCloseEventArgs : EventArgs
	{
		public bool IsCroped { get; set; }
		public BitmapSource CropedImage { get; set; }
	}
}
