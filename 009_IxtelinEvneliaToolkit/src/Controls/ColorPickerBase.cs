/*
 * A base control that holds a Color dependency property, black by default, and turns each change
 * of it into a call to the virtual OnColorChanged and a ColorChanged event carrying both the old
 * and the new color. A subclass that overrides OnColorChanged must call the base method to keep
 * the event raised.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Provides a base class to build a ColorPicker.
    /// </summary>
    public class ColorPickerBase : Control
    {
        /// <summary>
        /// Color Dependency Property
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(ColorPickerBase),
            new FrameworkPropertyMetadata(Colors.Black, StaticColorChanged));

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public Color Color
        {
            get
            {
                return (Color)GetValue(ColorProperty);
            }
            set
            {
                SetValue(ColorProperty, value);
            }
        }

        /// <summary>
        /// The dependency property system calls this only when the effective value changes, so
        /// setting the same color again raises nothing.
        /// </summary>
        private static void StaticColorChanged(DependencyObject dObj,
            DependencyPropertyChangedEventArgs e)
        {
            ColorPickerBase colorPickerBase = (ColorPickerBase)dObj;

            // Note the argument order here: the old color comes first, while the property-change
            // hooks in ClickListItem pass the new value first.
            colorPickerBase.OnColorChanged((Color)e.OldValue, (Color)e.NewValue);
        }

        /// <summary>
        /// Color property changed virtual method.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnColorChanged(Color oldValue, Color newValue)
        {
            // Raising the event lives in this virtual method, so an override that skips the base
            // call silences ColorChanged.
            RaiseColorChanged(oldValue, newValue);
        }

        /// <summary>
        /// Raised when the color has been changed.
        /// </summary>
        public event EventHandler<ColorPickerColorChangedEventArgs> ColorChanged;

        private void RaiseColorChanged(ColorPickerColorChangedEventArgs e)
        {
            // Copying the handler to a local first keeps a handler removed after the null check
            // from causing a null invocation.
            EventHandler<ColorPickerColorChangedEventArgs> handler = ColorChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseColorChanged(Color oldColor, Color newColor)
        {
            RaiseColorChanged(new ColorPickerColorChangedEventArgs()
            {
                OldColor = oldColor,
                NewColor = newColor
            });
        }
    }

    /// <summary>
    /// Event data used when a ColorPicker raises its ColorChanged event
    /// </summary>
    public class ColorPickerColorChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the new color.
        /// </summary>
        /// <value>The new color.</value>
        public Color NewColor { get; set; }

        /// <summary>
        /// Gets or sets the old color.
        /// </summary>
        /// <value>The old color.</value>
        public Color OldColor { get; set; }
    }
}
