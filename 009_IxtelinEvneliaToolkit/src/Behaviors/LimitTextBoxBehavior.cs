/*
 * Filters the keys a TextBox accepts and links its focus to the selection state of the TweakItem
 * in its DataContext. Only the Numeric category filters anything: PreviewKeyDown lets through
 * top-row digits, numpad digits and Backspace, and marks every other key handled. Gaining keyboard
 * focus marks the item selected for tweaking and stops watching text changes. Losing focus starts
 * watching again, so text set while the box is unfocused can reselect or deselect an already
 * tweaked item.
 */
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Toolkit.Behaviors
{
    public enum InputTextLimitCategory
    {
        Numeric = 0,
        Decimal,
        Phone,
        Email
    }

    public class LimitTextBoxBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Registered under the name "InputTextLimitCategory", which is the enum's name and also
        /// the name of the CLR wrapper below.
        /// </summary>
        public static readonly DependencyProperty InputTextCategoryProperty =
            DependencyProperty.Register(
                nameof(InputTextLimitCategory),
                typeof(InputTextLimitCategory),
                typeof(LimitTextBoxBehavior),
                new PropertyMetadata(InputTextLimitCategory.Numeric));

        public InputTextLimitCategory InputTextLimitCategory
        {
            get
            {
                return (InputTextLimitCategory)GetValue(InputTextCategoryProperty);
            }
            set
            {
                SetValue(InputTextCategoryProperty, value);
            }
        }

        private TextBox that;
        private string _defaultValue = UtilityHelper.GetStringResources("Tweaks_NewValue_Value");

        protected override void OnAttached()
        {
            base.OnAttached();
            that = this.AssociatedObject;
            that.PreviewKeyDown += OnPreviewKeyDown;
            that.LostKeyboardFocus += that_LostFocus;
            that.GotKeyboardFocus += that_GotFocus;
        }

        /// <summary>
        /// Subscribed only between LostKeyboardFocus and the next GotKeyboardFocus, so it sees text
        /// set from outside, such as through a binding. For example, if HasBeenTweaked is true and
        /// the text becomes empty, IsSelectedForTweak turns false; non-empty text sets it true.
        /// </summary>
        private void On_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = e.Source as TextBox;
            TweakItem item = textBox.DataContext as TweakItem;
            if (textBox.IsKeyboardFocused)
            {
                return;
            }
            if (item.HasBeenTweaked)
            {
                if (!string.IsNullOrEmpty(textBox.Text))
                {
                    item.IsSelectedForTweak = true;
                    return;
                }
                item.IsSelectedForTweak = false;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            that.PreviewKeyDown -= OnPreviewKeyDown;
            that.LostKeyboardFocus -= that_LostFocus;
            that.GotKeyboardFocus -= that_GotFocus;
            that.TextChanged -= On_TextChanged;
        }

        /// <summary>
        /// Unsubscribing here pairs with the subscription in that_LostFocus, so at most one
        /// On_TextChanged handler is attached at a time.
        /// </summary>
        private void that_GotFocus(object sender, RoutedEventArgs e)
        {
            that.TextChanged -= On_TextChanged;
            (that.DataContext as TweakItem).IsSelectedForTweak = true;
        }

        private void that_LostFocus(object sender, RoutedEventArgs e)
        {
            that.TextChanged += On_TextChanged;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (this.InputTextLimitCategory)
            {
                case InputTextLimitCategory.Numeric:
                    // Any key outside these ranges, including Delete, Tab and the arrow keys, is
                    // marked handled, so the TextBox never processes it.
                    if ((e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) ||
                        (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ||
                         e.Key == Key.Back)
                    {
                        e.Handled = false;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                    break;
                // Decimal, Phone and Email are not filtered at all.
                default:
                    break;
            }
        }
    }
}
