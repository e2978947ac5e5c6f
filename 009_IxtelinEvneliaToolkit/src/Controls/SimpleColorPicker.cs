/*
 * Shows a palette of colours plus a button that opens the Windows Forms colour dialog, and reports
 * the colour the user picks. The palette lives in the PaletteColors dependency property. It
 * reaches the template's ClickingSelector when the template is applied and again on each later
 * change of the property. Clicking a palette item and confirming the dialog take the same path:
 * the inherited Color property is set first, then ColorClick is raised with that colour.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections;
using System.Windows.Media;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;

using WinForms = System.Windows.Forms;
using Media = System.Windows.Media;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    [TemplatePart(Name = SimpleColorPicker.ColorsHost_PARTName, Type = typeof(ClickingSelector))]
    [TemplatePart(Name = SimpleColorPicker.MoreButton_PARTName, Type = typeof(ButtonBase))]
    public class SimpleColorPicker : ColorPickerBase
    {
        /// <summary>
        /// The control template must name its elements with these strings for OnApplyTemplate to
        /// find them. Either part may be absent, and the matching feature is then simply
        /// unavailable.
        /// </summary>
        public const string ColorsHost_PARTName = "ColorsHost_PART";
        public const string MoreButton_PARTName = "MoreButton_PART";

        public static readonly DependencyProperty PaletteColorsProperty = DependencyProperty.Register(
            "PaletteColors", typeof(IEnumerable<Color>), typeof(SimpleColorPicker), new FrameworkPropertyMetadata(null, PaletteColorsChanged));

        /// <summary>
        /// Both fields stay null until OnApplyTemplate finds the matching parts, and every use
        /// checks for null first.
        /// </summary>
        ClickingSelector _colorsHost;
        ButtonBase _moreButton;

        /// <summary>
        /// Gets or sets the palette colors of the color picker
        /// </summary>
        public IEnumerable<Color> PaletteColors
        {
            get { return this.GetValue(PaletteColorsProperty) as IEnumerable<Color>; }
            set { this.SetValue(PaletteColorsProperty, value); }
        }

        private static void PaletteColorsChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            (dObj as SimpleColorPicker).OnPaletteColorsChanged(e.OldValue as IEnumerable<Color>, e.NewValue as IEnumerable<Color>);
        }

        /// <summary>
        /// 调色板颜色发生变化后引发
        /// </summary>
        /// <param name="oldValue">更改前的值</param>
        /// <param name="newValue">更改后的值</param>
        protected virtual void OnPaletteColorsChanged(
            IEnumerable<Color> oldValue, IEnumerable<Color> newValue)
        {
            // Before the template is applied there is no host yet. OnApplyTemplate copies the
            // current PaletteColors into the host later, so an early change is not lost.
            if (_colorsHost != null)
            {
                _colorsHost.ItemsSource = newValue;
            }
        }

        public event EventHandler<SimpleColorPickerColorClickEventArgs> ColorClick;
        private void RaiseColorClick(Color color)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null handler to invoke.
            var handler = ColorClick;
            if (handler != null)
            {
                handler(this, new SimpleColorPickerColorClickEventArgs()
                {
                    Color = color
                });
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _colorsHost = GetTemplateChild(ColorsHost_PARTName) as ClickingSelector;
            if (_colorsHost != null)
            {
                // A null palette leaves in place whatever ItemsSource the template itself set on
                // the host.
                if (PaletteColors != null)
                {
                    _colorsHost.ItemsSource = PaletteColors;
                }
                _colorsHost.ItemClick += OnColorsHostItemClick;
            }

            _moreButton = GetTemplateChild(MoreButton_PARTName) as ButtonBase;
            if (_moreButton != null)
            {
                _moreButton.Click += OnMoreButtonClick;
            }
        }

        void OnMoreButtonClick(object sender, RoutedEventArgs e)
        {
            // The dialog is modal and is disposed by the using block once it closes, whatever the
            // result.
            using (var dlg = new WinForms.ColorDialog())
            {
                dlg.AllowFullOpen = true;
                dlg.AnyColor = true;
                dlg.SolidColorOnly = false;

                // Cancelling leaves Color unchanged and raises no ColorClick.
                if (dlg.ShowDialog() == WinForms.DialogResult.OK)
                {
                    var drawingColor = dlg.Color;
                    // Channels are copied one to one. A dialog colour of A=255, R=0, G=128, B=255
                    // becomes the WPF colour with those same four bytes.
                    var color = Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
                    this.Color = color;
                    RaiseColorClick(color);
                }
            }
        }

        void OnColorsHostItemClick(object sender, ClickingSelectorItemClickEventArgs e)
        {
            // The cast assumes every item in the host is a Color, as it is when the items come
            // from PaletteColors. Any other item type makes this handler throw.
            this.Color = (Color)e.ClickedItem;
            RaiseColorClick((Color)e.ClickedItem);
        }
    }

    public class SimpleColorPickerColorClickEventArgs : EventArgs
    {
        public Color Color { get; set; }
    }
}
