/*
 * Turns key presses into a stored shortcut string and shows a readable form of it.
 * OnPreviewKeyDown builds HotkeyValue as "modifiers+key": the integer ModifierKeys value goes
 * before the plus and the integer Key value after it, and the typed character is blocked. Every
 * change to HotkeyValue runs HotkeyValueChanged, which parses the string back and rewrites Text
 * through GetModifierKeysName and GetKeyName. The value "0" means no shortcut and shows
 * NullHotkeyTip. On key release and on focus loss, CheckResetValue clears values that hold only a
 * modifier, and focus loss then pushes HotkeyValue to its binding source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class HotkeyTextBox : TextBox
    {
        /// <summary>
        /// Created on the first GetKeyName call that misses every listed case, then reused.
        /// </summary>
        private KeyConverter _keyConverter;
        public static readonly DependencyProperty NullHotkeyTipProperty
            = DependencyProperty.Register("NullHotkeyTip", typeof(string), typeof(HotkeyTextBox), new PropertyMetadata(null, new PropertyChangedCallback(OnNullHotkeyTipChanged)));

        public string NullHotkeyTip
        {
            get
            {
                return (string)GetValue(NullHotkeyTipProperty);
            }
            set
            {
                SetValue(NullHotkeyTipProperty, value);
            }
        }

        private static void OnNullHotkeyTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as HotkeyTextBox;
            var strTmp = item.Text.Trim();
            // The tip replaces Text only when Text is empty or one of these listed placeholder
            // words, so a shortcut already shown is never overwritten by a tip change.
            if (string.IsNullOrEmpty(strTmp) || strTmp == "None" || strTmp == "Keine" || strTmp == "Ninguno" || strTmp == "Aucun" || strTmp == "なし" || strTmp == "없음"
                || strTmp == "Nenhum" || strTmp == "н/д" || strTmp == "無" || strTmp == "无")
            {
                if (e.NewValue != null) item.Text = e.NewValue.ToString();
            }
        }

        /// <summary>
        /// The default "0" is the no-shortcut value that every clearing path writes back.
        /// </summary>
        public static readonly DependencyProperty HotkeyValueProperty
            = DependencyProperty.Register("HotkeyValue", typeof(string), typeof(HotkeyTextBox), new PropertyMetadata("0", new PropertyChangedCallback(HotkeyValueChanged)));

        public string HotkeyValue
        {
            get
            {
                return (string)GetValue(HotkeyValueProperty);
            }
            set
            {
                SetValue(HotkeyValueProperty, value);
            }
        }

        private static void HotkeyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as HotkeyTextBox;
            // A null, empty or "0" value shows the tip and puts the caret at the end of the text.
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()) || e.NewValue.ToString().Equals("0"))
            {
                SetNullText(d, item);
                item.Select(item.Text.Length, 0);
                return;
            }
            // A value with no plus holds only a key code, as produced when an F key or a
            // number-pad digit is pressed with no modifier.
            List<string> splits = e.NewValue.ToString().Split(new char[] { '+' }).ToList();
            if (splits.Count == 1) //only keyboard
            {
                item.Text = item.GetKeyName(splits[0]);
                return;
            }
            else if (splits.Count == 2 && splits[0] == "0" && splits[1] == "0")
            {
                SetNullText(d, item);
                return;
            }

            // A modifier-only value such as "6+" splits into "6" and an empty key part, so only
            // "Ctrl + Shift + " is built here.
            var sb = new StringBuilder(item.GetModifierKeysName(splits[0])); //modify keys
            if (!string.IsNullOrEmpty(splits[1]))
            {
                sb.Append(item.GetKeyName(splits[1])); //None keyboard
            }
            item.Text = sb.ToString();
            // Drops the last two characters so a modifier-only name ends without its dangling "+
            // ".
            if (string.IsNullOrEmpty(splits[1]) && item.Text.Trim().EndsWith("+")) item.Text = item.Text.Substring(0, item.Text.Length - 2);
            item.Select(item.Text.Length, 0);
        }

        public HotkeyTextBox()
        {
            //disable IME
            this.SetValue(InputMethod.IsInputMethodEnabledProperty, false);
            Text = NullHotkeyTip;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            CheckResetValue();
            // Writes HotkeyValue to its binding source when focus leaves, after CheckResetValue
            // has cleared any lone modifier.
            GetBindingExpression(HotkeyValueProperty)?.UpdateSource();
            e.Handled = true;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            e.Handled = true;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // IME-processed keys and auto-repeats are swallowed, so holding a key records it only
            // once.
            if (e.Key == Key.ImeProcessed || e.IsRepeat)
            {
                e.Handled = true;
                return;
            }
            // When Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var sb = new StringBuilder();
            if (key == Key.Back || key == Key.Delete)
            {
                e.Handled = true;
                SetValue(HotkeyValueProperty, "0");
                return;
            }

            if (Keyboard.Modifiers != ModifierKeys.None)
            {
                // Modifier flags are combined into one integer, for example Ctrl (2) plus Shift
                // (4) gives "6+".
                sb.Append($"{(int)Keyboard.Modifiers}+");
            }
            else if ((key < Key.F1 || key > Key.F24) && (key < Key.NumPad0 || key > Key.NumPad9))
            {
                // Without a held modifier, any key other than F1 to F24 or a number-pad digit gets
                // the Alt flag (1) added in front.
                sb.Append($"{(int)ModifierKeys.Alt}+");
            }

            if (!CheckKeyIsModifyKey(key))
            {
                // A modifier key adds no key code, so the value ends in "+" until a real key
                // arrives.
                sb.Append((int)key);
            }
            SetValue(HotkeyValueProperty, sb.ToString());
            // Marking the key as handled stops the TextBox from inserting the typed character,
            // because Text is set only by HotkeyValueChanged.
            e.Handled = true;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            CheckResetValue();
            e.Handled = true;
        }

        private static void SetNullText(DependencyObject d, HotkeyTextBox textBox)
        {
            d.SetValue(HotkeyValueProperty, "0");
            textBox.Text = textBox.NullHotkeyTip;
        }

        private void CheckResetValue()
        {
            var hotkeyValue = GetValue(HotkeyValueProperty).ToString();
            // The split below uses the value read before this append, so "2+" becomes "2+0" here
            // and is cleared on a later call.
            if (hotkeyValue.Trim().EndsWith("+")) SetValue(HotkeyValueProperty, hotkeyValue + "0");
            var splits = hotkeyValue.Split(new char[] { '+' }).ToList();
            if (splits.Count == 2)
            {
                // Only a single modifier flag with key "0" is reset, so "2+0" becomes "0" while a
                // combined flag such as "6+0" is kept.
                if (splits[0] == "1" || splits[0] == "2" || splits[0] == "4" || splits[0] == "8") //without modify key
                {
                    if (splits[1] == "0") //also no key
                    {
                        SetValue(HotkeyValueProperty, "0");
                    }
                }
            }
        }

        private string GetModifierKeysName(string mkeyValue)
        {
            // int.Parse throws on text that is not a number. The Windows flag (8) adds no name,
            // and the names always come in the order Ctrl, Shift, Alt.
            var modifyKey = (ModifierKeys)Enum.ToObject(typeof(ModifierKeys), int.Parse(mkeyValue));
            var name = new StringBuilder();
            if (modifyKey.HasFlag(ModifierKeys.Control))
            {
                name.Append("Ctrl + ");
            }
            if (modifyKey.HasFlag(ModifierKeys.Shift))
            {
                name.Append("Shift + ");
            }
            if (modifyKey.HasFlag(ModifierKeys.Alt))
            {
                name.Append("Alt + ");
            }
            return name.ToString();
        }

        private string GetKeyName(string keyValue)
        {
            var intKV = int.Parse(keyValue);
            // The listed integer Key values return fixed punctuation text. Every other value goes
            // to KeyConverter for its invariant name.
            switch (intKV)
            {
                case 146:
                    return "`";
                case 87:
                case 143:
                    return "-";
                case 141:
                    return "=";
                case 149:
                    return "[";
                case 151:
                    return "]";
                case 140:
                    return ";";
                case 152:
                    return "'";
                case 150:
                    return "\\";
                case 142:
                    return ",";
                case 88:
                case 144:
                    return ".";
                case 89:
                case 145:
                    return "/";

                case 84:
                    return "*";
                case 85:
                    return "+";
                default:
                    if (_keyConverter == null) _keyConverter = new KeyConverter();
                    return _keyConverter.ConvertToInvariantString(intKV);
            }
        }

        public bool CheckKeyIsModifyKey(Key key)
        {
            // The Windows keys count as modifiers here, so pressing one alone records no key code.
            return key == Key.LeftAlt || key == Key.LeftCtrl || key == Key.LeftShift || key == Key.RightAlt || key == Key.RightCtrl || key == Key.RightShift || key == Key.LWin || key == Key.RWin;
        }
    }
}
