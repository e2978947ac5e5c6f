/*
 * Lets the user drag a resizer frame over the cover picture. The frame is kept within the
 * picture's bounds on the host canvas, refreshed on load and whenever the picture resizes, and on
 * Crop the frame's offset and size relative to the picture are sent to CropCommand.
 */
namespace Ixtelin.Evnelia.View.Games
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Ixtelin.Evnelia.ViewModel.Games;

    /// <summary>
    /// Crops the picture chosen as a game's cover: the frame's place over the picture goes to CropCommand.
    /// </summary>
    public partial class CropCoverArtView : UserControl
    {
        private VMCropCoverArt _vm;

        public CropCoverArtView()
        {
            InitializeComponent();
        }

        private void CropCoverArtView_Loaded(object sender, RoutedEventArgs e)
        {
            SetLimitBound();
            this._vm = this.DataContext as VMCropCoverArt;
            if (this._vm != null)
            {
                this._vm.OnViewLoaded();
            }
        }

        private void CropCoverArtView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this._vm != null)
            {
                this._vm.OnViewUnloaded();
                this._vm = null;
            }
        }

        private void ImgCover_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetLimitBound();
        }

        private void SetLimitBound()
        {
            // Before layout the picture has zero size, so the bound is left unchanged until a
            // later SizeChanged brings real dimensions.
            if (this.imgCover.ActualWidth > 0 && this.imgCover.ActualHeight > 0)
            {
                // The bound is in cvsHost coordinates: the picture's top-left corner mapped onto
                // the canvas, plus its rendered size.
                var point = this.imgCover.TransformToVisual(this.cvsHost).Transform(new Point(0, 0));
                this.resizer.LimitBound = new Rect(point.X, point.Y, this.imgCover.ActualWidth, this.imgCover.ActualHeight);
            }
        }

        private void Crop_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as VMCropCoverArt;
            if (vm == null)
            {
                return;
            }

            var point = this.resizer.TransformToVisual(this.imgCover).Transform(new Point(0, 0));
            // Negative offsets are clamped to 0, so a frame at picture x = -3 crops from x = 0,
            // while its width and height pass unchanged.
            var rect = new Rect(Math.Max(0, point.X), Math.Max(0, point.Y), this.resizer.ActualWidth, this.resizer.ActualHeight);
            if (vm.CropCommand.CanExecute(rect))
            {
                vm.CropCommand.Execute(rect);
            }
        }
    }
}
