/*
 * Keeps an integer between MinValue and MaxValue and shows it in a text box from the control's
 * template, with up and down buttons that step it by one. The wiring happens the first time the
 * control becomes visible. A background task polls every 100 ms until the template's up button
 * exists, then on the UI thread it attaches the commands and text box handlers and copies Value
 * and MaxLenth across. Typed text that would not parse as an int is undone, and the text is
 * committed to Value through the clamping setter when the box loses focus. The Value setter writes
 * to the text box field that Init assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class ThumbControl : Control
    {
        private TextBox tbValue;

        public static readonly DependencyProperty ValueProperty = 
        DependencyProperty.Register("Value", typeof(int), typeof(ThumbControl), new PropertyMetadata(0, OnValueChanged, CoerceValue));

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var control = (ThumbControl)d;
            int v = (int)baseValue;
            if (v < control.MinValue)
            {
                return control.MinValue;
            }
            if (v > control.MaxValue)
            {
                return control.MaxValue;
            }
            return v;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ThumbControl)d;
            if (control.tbValue != null)
            {
                control.tbValue.Text = control.Value.ToString();
            }
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set
            {
                // Out-of-range input is pinned to the nearer bound rather than rejected. For
                // example, with bounds 0..999, setting 1500 stores 999. The text box is then
                // rewritten from the stored value, not from the input.
                if (value >= MinValue && value <= MaxValue)
                {
                    SetValue(ValueProperty, value);
                }
                else if (value < MinValue)
                {
                    SetValue(ValueProperty, MinValue);
                }
                else if (value > MaxValue)
                {
                    SetValue(ValueProperty, MaxValue);
                }

                if (tbValue != null)
                {
                    tbValue.Text = Value.ToString();
                }
            }
        }

        public static readonly DependencyProperty MaxValueProperty =
        DependencyProperty.Register("MaxValue", typeof(int), typeof(ThumbControl), new PropertyMetadata(999, OnRangeChanged));
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set
            {
                SetValue(MaxValueProperty, value);
                // The new maximum is stored first, so the Value setter clamps against it. For
                // example, if Value is 50 and MaxValue is set to 20, Value becomes 20.
                if (Value > value)
                {
                    Value = value;
                }
            }
        }

        public static readonly DependencyProperty MinValueProperty =
        DependencyProperty.Register("MinValue", typeof(int), typeof(ThumbControl), new PropertyMetadata(0, OnRangeChanged));
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set
            {
                SetValue(MinValueProperty, value);
                // The new minimum is stored first for the same reason, so a Value below it is
                // raised to the new minimum.
                if (Value < value)
                {
                    Value = value;
                }
            }
        }

        public static readonly DependencyProperty MaxLenthProperty =
        DependencyProperty.Register("MaxLenth", typeof(int), typeof(ThumbControl), new PropertyMetadata(5));
        public int MaxLenth
        {
            get { return (int)GetValue(MaxLenthProperty); }
            set
            {
                SetValue(MaxLenthProperty, value);
                // If the template is not available yet, the lookup can throw and the empty catch
                // ignores it. Init copies MaxLenth into the text box once the template parts are
                // found.
                try
                {
                    var tb = this.Template.FindName("tbText", this) as TextBox;
                    if (tb != null)
                    {
                        tb.MaxLength = value;
                    }
                }
                catch
                {

                }
            }
        }

        public ThumbControl()
        {
            Loaded += ThumbControl_Loaded;
            // Becoming visible is what triggers Init, which attaches the buttons and the text box.
            IsVisibleChanged += ThumbControl_IsVisibleChanged;
        }

        private RelayCommand _upCommand;
        public ICommand UpCommand
        {
            get
            {
                if (_upCommand == null)
                {
                    // The second lambda is the condition paired with the step, and it is true only
                    // while Value is below MaxValue.
                    _upCommand = new RelayCommand(
                                         () => Value += 1,
                                         () => Value < MaxValue);
                }

                return _upCommand;
            }
        }

        private RelayCommand _downCommand;
        public ICommand DownCommand
        {
            get
            {
                if (_downCommand == null)
                {
                    // This mirrors UpCommand, with a condition that is true only while Value is
                    // above MinValue.
                    _downCommand = new RelayCommand(
                                   () => Value -= 1, 
                                   () => Value > MinValue);
                }

                return _downCommand;
            }
        }

        static ThumbControl()
        {
            // This makes the control use the theme style keyed to ThumbControl, whose template
            // must provide btnUp, btnDown and tbText.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ThumbControl), new FrameworkPropertyMetadata(typeof(ThumbControl)));
        }

        private void ThumbControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ThumbControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                Init();
            }

        }

        private void Init()
        {
            if (tbValue == null)
            {
                Task.Factory.StartNew(() =>
                {
                    // This second check covers the case where an earlier task assigned tbValue
                    // after this one was queued.
                    if (tbValue != null)
                    {
                        return;
                    }
                    Button btn;
                    do
                    {
                        btn = this.Dispatcher.Invoke(() => this.Template?.FindName("btnUp", this)) as Button;
                        if (btn == null)
                        {
                            Task.Delay(100).Wait();
                        }
                    }
                    while (btn == null);

                    // The buttons and the text box belong to the UI thread, so they are wired
                    // through the Dispatcher rather than from the background task.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (btn != null)
                        {
                            btn.Command = UpCommand;
                        }
                        var btnd = this.Template.FindName("btnDown", this) as Button;
                        if (btnd != null)
                        {
                            btnd.Command = DownCommand;
                        }
                        var txtValue = this.Template.FindName("tbText", this) as TextBox;
                        if (txtValue != null)
                        {
                            this.tbValue = txtValue;
                            tbValue.LostKeyboardFocus += tbValue_LostKeyboardFocus;
                            tbValue.TextChanged += tbValue_TextChanged;
                            tbValue.Text = Value.ToString();
                            txtValue.MaxLength = MaxLenth;
                        } 
                    })); 
                });

            }
        }

        private void tbValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textbox = sender as TextBox;  
            TextChange[] change = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(change, 0);

            // Only the first change is checked. If it added text and the whole text no longer
            // parses, the added characters are removed and the caret is put back at the offset.
            // For example, typing "a" after "12" gives "12a", which fails to parse, so one
            // character at offset 2 is removed, leaving "12".
            int offset = change[0].Offset;
            if (change[0].AddedLength > 0)
            {
                int Value = 0;
                if (false == int.TryParse(textbox.Text, out Value))
                {
                    textbox.Text = textbox.Text.Remove(offset, change[0].AddedLength);
                    textbox.Select(offset, 0);
                }
            }  
        }

        private void tbValue_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Leaving the box empty restores the current Value instead of committing anything.
            if (string.IsNullOrEmpty(tbValue.Text))
            {
                tbValue.Text = Value.ToString();
                return;
            }

            // This goes through the clamping setter, so with MaxValue 999, typing 5000 sets Value
            // to 999 and the text shows "999".
            Value = int.Parse(tbValue.Text);
        }
    }
}
