/*
 * Shows a gallery of media files one picture at a time and lets the user delete the current one
 * with a shrink animation. When the gallery selects an item, an empty transparent holder is
 * returned at once. The picture is then decoded on the thread pool, scaled to fit the gallery's
 * content area, and placed in the holder. The last loaded picture is kept so that deleting can
 * copy it onto an overlay and shrink the overlay while the view model removes the file. The
 * gallery's transition is turned off during the initial selection and during a delete, then
 * restored.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Evnelia.Toolkit.Windows;
using Ixtelin.Evnelia.ViewModel.Community;
using Size = System.Windows.Size;

namespace Ixtelin.Evnelia.View.Community
{
	/// <summary>
	/// Interaction logic for PictureViewerView.xaml
	/// </summary>
	public partial class PictureViewerView : UserControl
	{
		/// <summary>
		/// Last picture produced by the selection handler, or null if its decode failed; the delete
		/// overlay copies it.
		/// </summary>
		private ImageSource _currentPictureSource;

		public PictureViewerView()
		{
			InitializeComponent();

			// Marks left clicks on the main panel as handled so they stop there and do not bubble
			// to its ancestors.
			this.MainPanel.MouseLeftButtonDown += (s, e) => e.Handled = true;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			var vm = this.DataContext as VMPictureViewer;
			if (vm == null)
				return;

			// Queued on the UI scheduler, so it runs after the Loaded handler returns; the first
			// picture appears without a transition, then the user's setting is restored.
			Task.Factory.StartNew(() =>
									{
										var iu = this.Gallery.IsUseTransition;
										this.Gallery.IsUseTransition = false;
										this.Gallery.SelectedValue = vm.SelectedImage;
										this.Gallery.IsUseTransition = iu;
									}, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
		}

		private async void OnGallerySetSelectedContent(object sender, GallerySetSelectedContentArgs e)
		{
			// Any value that is not a MediaFileInfo gets an empty transparent holder and nothing
			// is loaded.
			if (!(e.SelectedValue is MediaFileInfo))
			{
				e.OverrideSelectedContent = new Border() { Background = System.Windows.Media.Brushes.Transparent };
				return;
			}

			var div = new Border() { Background = System.Windows.Media.Brushes.Transparent };
			var img = new Image() { Stretch = Stretch.None };
			div.Child = img;
			e.OverrideSelectedContent = div;

			var fi = new Uri((e.SelectedValue as MediaFileInfo).FullPath, UriKind.RelativeOrAbsolute);
			var size = this.Gallery.SelectedContentActualSize;
			// No decode happens until the gallery has measured its content area; before that the
			// holder stays empty.
			if (size.Width > 0 && size.Height > 0)
			{
				// Null when the decode threw, which clears both the image and the picture kept for
				// the delete overlay.
				img.Source = this._currentPictureSource = await this.CreateImageSourceAsync(fi, size);
			}
		}

		/// <summary>
		/// Exceptions are logged and turned into a null result, so a bad file only leaves the
		/// holder blank.
		/// </summary>
		private Task<ImageSource> CreateImageSourceAsync(Uri sourceUri, Size displaySize)
		{
			return Task.Run(() =>
			{
				try
				{
					return this.CreateImageSource(sourceUri, displaySize);
				}
				catch (Exception ex)
				{
					this.PrintLog($"[Share] [PictureViewerView] create image source failed: {ex}");
				}

				return null;
			});
		}

		/// <summary>
		/// Returns the frame unchanged when it already fits and has no DPI scaling; otherwise it
		/// returns a frozen scaled copy, so it can leave the worker thread.
		/// </summary>
		private ImageSource CreateImageSource(Uri sourceUri, Size displaySize)
		{
			var width = displaySize.Width;
			var height = displaySize.Height;
			if (height == 0 || width == 0)
				return null;

			var decorder = BitmapDecoder.Create(sourceUri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
			if (!decorder.Frames.Any())
				return null;

			var frame = decorder.Frames.First();
			if (frame.PixelWidth == 0 || frame.PixelHeight == 0)
				return null;

			// The picture is shrunk to fit while keeping its aspect ratio. For example, a 1600x900
			// picture in an 800x600 area has a ratio of 1.78, wider than 1.33. Its height becomes
			// 900/1600*800 = 450, giving 800x450.
			if ((frame.PixelWidth > width) || (frame.PixelHeight > height))
			{
				if ((width / height) > (1.0 * frame.PixelWidth / frame.PixelHeight))
				{
					width = (1.0 * frame.PixelWidth / frame.PixelHeight)
								*
							height; // scale to fit
				}
				else if ((width / height) < (1.0 * frame.PixelWidth / frame.PixelHeight))
				{
					height = (1.0 * frame.PixelHeight / frame.PixelWidth)
								 *
							 width; // scale to fit
				}
			}
			else
			{
				width = frame.PixelWidth;
				height = frame.PixelHeight;
			}

			// Width and Height are in device-independent units and differ from the pixel counts
			// when the file's DPI is not 96. Drawing it into the computed rectangle sizes it in
			// pixel units.
			if ((frame.Width != frame.PixelWidth) || (frame.Height != frame.PixelHeight))
			{
				// has dpi settings
				var drawing = new DrawingGroup();
				using (var dc = drawing.Open())
					dc.DrawImage(frame, new Rect(0, 0, width, height));

				var imageSource = new DrawingImage(drawing);
				imageSource.Freeze();
				return imageSource;
			}

			if ((frame.PixelWidth <= width) && (frame.PixelHeight <= height))
				return frame;

			// Continuing the example, both scale factors are 800/1600 = 450/900 = 0.5.
			var rs = new TransformedBitmap(frame, new ScaleTransform(width / frame.PixelWidth, height / frame.PixelHeight));
			rs.Freeze();
			return rs;
		}

		private void PrintLog(string message)
		{
			UtilityHelper.PrintLog(message);
		}

		private void OnDeleteCancelButtonClick(object sender, RoutedEventArgs e)
		{
			this.DeleteMenu.IsSubmenuOpen = false;
		}

		private async void OnDeleteConfirmButtonClick(object sender, RoutedEventArgs e)
		{
			var vm = this.DataContext as VMPictureViewer;
			if (vm == null || !(this.Gallery.SelectedValue is MediaFileInfo))
				return;

			var mfi = this.Gallery.SelectedValue as MediaFileInfo;
			if (!vm.CanDeleteImage(mfi))
				return;

			// Runs before DeleteImage, while the kept picture is still the one being deleted; the
			// next selection would replace it.
			this.PrepareToDoDeleteAnimation();
			var origianlFlag = this.Gallery.IsUseTransition;
			this.Gallery.IsUseTransition = false;
			var oldSelectedIndex = this.Gallery.SelectedIndex;
			vm.DeleteImage(mfi);

			this.DeleteMenu.IsSubmenuOpen = false;
			if (this.Gallery.HasItems)
			{
				// Deleting the last of three items at index 2 leaves a count of 2, so the
				// selection wraps to index 0.
				if (oldSelectedIndex >= this.Gallery.Items.Count)
					oldSelectedIndex = 0;

				if (this.Gallery.SelectedIndex != oldSelectedIndex)
					this.Gallery.SelectedIndex = oldSelectedIndex;

				await this.DoDeleteAnimation();
			}
			else
			{
				// With nothing left to show, the overlay is hidden without animating and the
				// viewer is closed.
				this.CancelDeleteAnimation();
				vm.Close();
			}

			// Restored only after the awaited animation has finished.
			this.Gallery.IsUseTransition = origianlFlag;
		}

		private void PrepareToDoDeleteAnimation()
		{
			this.DeleteAnimationImage.Source = this._currentPictureSource;
			this.DeleteAnimationTarget.Visibility = Visibility.Visible;
		}

		private void CancelDeleteAnimation()
		{
			this.DeleteAnimationTarget.Visibility = Visibility.Collapsed;
			this.DeleteAnimationImage.Source = null;
		}

		private Task DoDeleteAnimation()
		{
			var storyboard = new Storyboard();
			// Both axes shrink to 5% over half a second; the property paths only resolve if the
			// target's RenderTransform is a ScaleTransform.
			var doubleAnimation1 = new DoubleAnimation(0.05, new Duration(TimeSpan.FromSeconds(0.5)));
			Storyboard.SetTargetProperty(doubleAnimation1, new System.Windows.PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
			var doubleAnimation2 = new DoubleAnimation(0.05, new Duration(TimeSpan.FromSeconds(0.5)));
			Storyboard.SetTargetProperty(doubleAnimation2, new System.Windows.PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
			storyboard.Children.Add(doubleAnimation1);
			storyboard.Children.Add(doubleAnimation2);

			return new StoryboardExecutor()
			{
				Storyboard = storyboard,
				Element = this.DeleteAnimationTarget,
				FillAction = this.DeleteAnimationFillAction
			}.ExecuteAsync();
		}

		/// <summary>
		/// Runs whatever the final state is, so the overlay is always hidden when the storyboard
		/// ends.
		/// </summary>
		private void DeleteAnimationFillAction(StoryboardExecutor se, StoryboardExecuteStates state)
		{
			this.DeleteAnimationTarget.Visibility = Visibility.Collapsed;
		}
	}
}
