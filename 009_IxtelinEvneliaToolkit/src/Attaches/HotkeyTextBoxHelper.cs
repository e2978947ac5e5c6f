/*
 * Turns a TextBox into a hotkey recorder through attached properties. Setting NullHotkeyTip wires
 * the key handlers. Each key press is swallowed and encoded into HotkeyValue as integers in the
 * form "modifiers+key", and the HotkeyValue change callback decodes that into readable text such
 * as "Ctrl + Shift + A". The value "0" means no hotkey and shows the NullHotkeyTip text;
 * Backspace, Delete, or releasing a key while only modifiers are recorded resets to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixtelin.Evnelia.Toolkit.Attaches
{
    public sealed class HotkeyTextBoxHelper
    {
        #region Private Filed

        /// <summary>
        /// Shared by all text boxes to name the keys that GetKeyName has no special-case symbol
        /// for.
        /// </summary>
        private static readonly KeyConverter _keyConverter = new KeyConverter();

        #endregion Private Filed

        #region NullHotkeyTip

        public static readonly DependencyProperty NullHotkeyTipProperty =
            DependencyProperty.RegisterAttached(
                "NullHotkeyTip",
                typeof(string),
                typeof(HotkeyTextBoxHelper),
                new PropertyMetadata(string.Empty, OnNullHotkeyTipChanged));

        /// 获取属性NullHotkeyTip
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        [AttachedPropertyBrowsableForType(typeof(PasswordBox))]
        public static string GetNullHotkeyTip(DependencyObject obj)
        {
            return (string)obj.GetValue(NullHotkeyTipProperty);
        }

        /// 设置属性NullHotkeyTip
        public static void SetNullHotkeyTip(DependencyObject obj, string value)
        {
            obj.SetValue(NullHotkeyTipProperty, value);
        }

        /// <summary>
        /// The key handlers are attached only here, so a box records hotkeys only after
        /// NullHotkeyTip has changed from its empty default. Removing before adding leaves one
        /// subscription of each handler after repeated tip changes. The box text is overwritten
        /// with the new tip, and anything but a TextBox throws.
        /// </summary>
        private static void OnNullHotkeyTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d as TextBox == null)
            {
                throw new Exception("The attched control must be TextBox.");
            }
            (d as TextBox).PreviewKeyDown -= TextBoxt_PreviewKeyDown;
            (d as TextBox).KeyUp -= tb_KeyUp;
            (d as TextBox).PreviewKeyDown += TextBoxt_PreviewKeyDown;
            (d as TextBox).KeyUp += tb_KeyUp;
            (d as TextBox).Text = e.NewValue.ToString();
        }

        #endregion NullHotkeyTip

        #region HotkeyValue

        /// <summary>
        /// Defaults to "0", the no-hotkey value; otherwise it holds an integer ModifierKeys value,
        /// '+', and an integer Key value, or a bare key code without '+'.
        /// </summary>
        public static readonly DependencyProperty HotkeyValueProperty =
            DependencyProperty.RegisterAttached(
                "HotkeyValue",
                typeof(string),
                typeof(HotkeyTextBoxHelper),
                new PropertyMetadata("0", HotkeyValueChanged));

        /// 获取属性HotkeyValue
        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        [AttachedPropertyBrowsableForType(typeof(PasswordBox))]
        public static string GetHotkeyValue(DependencyObject obj)
        {
            return (string)obj.GetValue(HotkeyValueProperty);
        }

        /// 设置属性HotkeyValue
        public static void SetHotkeyValue(DependencyObject obj, string value)
        {
            obj.SetValue(HotkeyValueProperty, value);
        }

        private static void HotkeyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = d as TextBox;
            // Null, empty and "0" all normalize to "0" and display the tip text.
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()) || e.NewValue.ToString().Equals("0"))
            {
                d.SetValue(HotkeyValueProperty, "0");
                tb.Text = GetNullHotkeyTip(d);
                return;
            }
            // Only the first two '+'-separated parts are read, modifiers and then an optional key:
            // e.g. "(int)(Control|Shift)+(int)Key.A" shows "Ctrl + Shift + A", while a
            // modifier-only value such as "(int)Control+" shows "Ctrl + ".
            List<string> list = e.NewValue.ToString().Split('+').ToList();
            if (list.Count == 1)
            {
                tb.Text = GetKeyName(list[0]);
                return;
            }
            StringBuilder sbShowText = new StringBuilder(GetModifierKeysName(list[0]));
            if (!string.IsNullOrEmpty(list[1]))
            {
                sbShowText.Append(GetKeyName(list[1]));
            }
            tb.Text = sbShowText.ToString();
            // Puts the caret at the end of the shown text.
            tb.Select(tb.Text.Length, 0);
        }

        #endregion HotkeyValue

        #region Method

        private static void TextBoxt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key handled keeps typed characters out of the box, so its text is only
            // ever set from HotkeyValue or the tip.
            e.Handled = true;
            if (e.Key == Key.ImeProcessed ||
                e.IsRepeat)
            {
                return;
            }
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            Key key = (e.Key == Key.System ? e.SystemKey : e.Key);
            TextBox tb = sender as TextBox;
            StringBuilder sbHotkey = new StringBuilder();
            //退格或删除
            if (key == Key.Back || key == Key.Delete)
            {
                SetHotkeyValue(tb, "0");
                return;
            }
            // Held modifiers are written as their integer flags value. With no modifiers, F1–F24
            // and NumPad0–NumPad9 are stored as bare key codes, while any other key gets the fixed
            // prefix 1, so it is still decoded as a modifier-plus-key pair.
            if (Keyboard.Modifiers != ModifierKeys.None)
            {
                sbHotkey.Append(string.Format("{0}+", (int)Keyboard.Modifiers));
            }
            else if (key < Key.F1 || key > Key.F24)
            {
                if (key < Key.NumPad0 || key > Key.NumPad9)
                {
                    sbHotkey.Append(string.Format("{0}+", 1));
                }
            }
            // A modifier key adds no key code, leaving a value that ends in '+' until a
            // non-modifier key arrives.
            if (!CheckKeyIsModifyKey(key))
            {
                sbHotkey.Append((int)key);
            }
            SetHotkeyValue(tb, sbHotkey.ToString());
        }

        private static void tb_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // After a modifier-only press the text ends in "+ ", so the trimmed last segment is
            // empty and the value resets to "0" on key release.
            string[] list = tb.Text.Split('+');
            if (string.IsNullOrEmpty(list[list.Length - 1].Trim()))
            {
                SetHotkeyValue(tb, "0");
            }
        }

        private static string GetModifierKeysName(string mkeyValue)
        {
            // Parses the integer (int.Parse throws on anything else) back to ModifierKeys and
            // emits Ctrl, Shift and Alt in that fixed order, each followed by " + "; other flags
            // produce no text.
            ModifierKeys mkeys = (ModifierKeys)Enum.ToObject(typeof(ModifierKeys), int.Parse(mkeyValue));
            StringBuilder sbMKeyName = new StringBuilder();
            if (mkeys.HasFlag(ModifierKeys.Control))
            {
                sbMKeyName.Append("Ctrl + ");
            }
            if (mkeys.HasFlag(ModifierKeys.Shift))
            {
                sbMKeyName.Append("Shift + ");
            }
            if (mkeys.HasFlag(ModifierKeys.Alt))
            {
                sbMKeyName.Append("Alt + ");
            }
            return sbMKeyName.ToString();
        }

        private static string GetKeyName(string keyValue)
        {
            // The listed key codes map straight to the punctuation they return; any other code
            // goes through the shared KeyConverter.
            int value = int.Parse(keyValue);
            switch (value)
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
                    return _keyConverter.ConvertToInvariantString(value);
            }
        }

        /// <summary>
        /// Only the left and right Alt, Ctrl and Shift keys count; any other key is recorded as an
        /// ordinary key.
        /// </summary>
        public static bool CheckKeyIsModifyKey(Key key)
        {
            return key == Key.LeftAlt || key == Key.LeftCtrl || key == Key.LeftShift ||
               key == Key.RightAlt || key == Key.RightCtrl || key == Key.RightShift;
        }

        #endregion Method
    }
}
