/*
 * Replaces a ContentControl's content with an Image and swaps that image's source on hover.
 * OnAttached creates the Image with NormalImage and registers a value-changed callback on
 * IsMouseOver that picks MouseOverImage while hovered and NormalImage otherwise. A later change to
 * NormalImage is pushed straight into the Image. A change to MouseOverImage shows up only at the
 * next hover change. ContentImage is protected so that derived behaviors can drive the same Image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Ixtelin.Evnelia.Toolkit.Behaviors
{
    public class SketchContentControlBehavior : Behavior<ContentControl>
    {
        public static readonly DependencyProperty MouseOverImageProperty =
            DependencyProperty.Register(nameof(MouseOverImage), typeof(ImageSource), typeof(SketchContentControlBehavior));

        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register(
                "NormalImage",
                typeof(ImageSource),
                typeof(SketchContentControlBehavior),
                new PropertyMetadata(OnNormalImageChanged));

        private static void OnNormalImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as SketchContentControlBehavior;
            var value = e.NewValue as ImageSource;
            // Before attach there is no Image yet; a NormalImage set earlier is picked up when
            // OnAttached builds the Image.
            if (_this.ContentImage != null)
                _this.ContentImage.Source = value;
        }

        protected Image ContentImage { get; set; }

        /// <summary>
        /// The image shown when the pointer is not over the control; a derived behavior may pick another.
        /// </summary>
        protected virtual ImageSource RestImage
        {
            get { return NormalImage; }
        }

        private System.EventHandler _mouseOverChanged;

        public ImageSource MouseOverImage
        {
            get { return (ImageSource)GetValue(MouseOverImageProperty); }
            set { SetValue(MouseOverImageProperty, value); }
        }

        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            ContentImage = new Image()
            {
                Source = NormalImage
            };
            // Any content the control already had is replaced.
            AssociatedObject.Content = ContentImage;

            HandleMouseOver();
        }

        private void HandleMouseOver()
        {
            // The descriptor's value-changed callback runs every time IsMouseOver flips on the
            // attached control, whether the pointer enters or leaves.
            var ddp = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(Image.IsMouseOverProperty, typeof(FrameworkElement));
            _mouseOverChanged = (s, e) =>
            {
                ContentImage.Source = AssociatedObject.IsMouseOver ? MouseOverImage : RestImage;
            };
            ddp.AddValueChanged(AssociatedObject, _mouseOverChanged);
        }

        protected override void OnDetaching()
        {
            if (_mouseOverChanged != null)
            {
                var ddp = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(Image.IsMouseOverProperty, typeof(FrameworkElement));
                ddp.RemoveValueChanged(AssociatedObject, _mouseOverChanged);
                _mouseOverChanged = null;
            }
            base.OnDetaching();
        }
    }
}
