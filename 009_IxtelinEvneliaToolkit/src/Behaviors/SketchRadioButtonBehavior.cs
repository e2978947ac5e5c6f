/*
 * Adds a checked state to the hover image swap. After the base behavior builds the Image, a
 * value-changed callback on IsChecked shows CheckedImage when checked and NormalImage otherwise.
 * Both callbacks write the same Source, so the last event wins. Moving the pointer off a checked
 * button shows CheckedImage again, as RestImage follows the checked state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixtelin.Evnelia.Toolkit.Behaviors
{
    public class SketchRadioButtonBehavior : SketchContentControlBehavior
    {
        public static readonly DependencyProperty CheckedImageProperty =
            DependencyProperty.Register(nameof(CheckedImage), typeof(ImageSource), typeof(SketchRadioButtonBehavior));

        public ImageSource CheckedImage
        {
            get { return (ImageSource)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }

        protected override void OnAttached()
        {
            // The base call must come first, because it creates ContentImage, which the checked
            // callback writes to.
            base.OnAttached();
            HandleChecked();
        }

        protected override void OnDetaching()
        {
            if (_isCheckedChanged != null)
            {
                var ddp = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(RadioButton.IsCheckedProperty, typeof(RadioButton));
                ddp.RemoveValueChanged(AssociatedObject, _isCheckedChanged);
                _isCheckedChanged = null;
            }
            base.OnDetaching();
        }

        private System.EventHandler _isCheckedChanged;

        protected override ImageSource RestImage
        {
            get
            {
                // The attached control must be a RadioButton, or rb is null here.
                var rb = AssociatedObject as RadioButton;
                // An indeterminate (null) state counts as unchecked.
                var isChecked = rb.IsChecked ?? false;
                return isChecked ? CheckedImage : NormalImage;
            }
        }

        private void HandleChecked()
        {
            var ddp = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(RadioButton.IsCheckedProperty, typeof(RadioButton));
            _isCheckedChanged = (s, e) =>
            {
                ContentImage.Source = RestImage;
            };
            ddp.AddValueChanged(AssociatedObject, _isCheckedChanged);
            _isCheckedChanged(AssociatedObject, System.EventArgs.Empty);
        }
    }
}
