/*
 * Converts a hotkey between a stored form of four comma-separated fields and a display form
 * "mask+key". The stored form is a virtual-key code followed by three "1"/"0" modifier flags. The
 * display form holds a modifier bit mask and a WPF Key number. KeyInterop maps between virtual
 * keys and WPF Key values in both directions.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows.Input;
namespace Ixtelin.Evnelia.Toolkit.Converters
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Text;
    using System.Windows.Data;
    using System.Windows.Input;
    public class HotKeyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return "0";
            }
            string[] restoreKey = value.ToString().Split(new Char[] { ',' });

            // Fewer than four fields is treated as no hotkey, and the result is "0". Fields 1, 2
            // and 3 add 2, 1 and 4 to the mask. For "65,1,0,1", the mask is 2 + 4 = 6 and the
            // result is "6+" followed by (int)Key.A.
            if (restoreKey.Length > 3)
            {
                int mod = 0;
                if (restoreKey[1].Equals("1"))
                {
                    mod += 2;
                }
                if (restoreKey[2].Equals("1"))
                {
                    mod += 1;
                }
                if (restoreKey[3].Equals("1"))
                {
                    mod += 4;
                }
                // int.Parse throws FormatException if the first field is not a number.
                return mod.ToString() + "+" + (int)KeyInterop.KeyFromVirtualKey(int.Parse(restoreKey[0]));
            }
            else
            {
                return "0";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return "0,0,0,0";
            }
            string[] restoreKey = value.ToString().Split(new Char[] { '+' });

            // A value with no "+" is read as a bare Key number, and all three flags are written as
            // 0.
            if (restoreKey.Length == 1)
                return KeyInterop.VirtualKeyFromKey((Key)(int.Parse(restoreKey[0]))) + ",0,0,0";

            StringBuilder sb = new StringBuilder();
            int key = KeyInterop.VirtualKeyFromKey((Key)(int.Parse(restoreKey[1])));
            sb.Append(key);
            // The mask is tested against ModifierKeysEx flags. The flags are written in the order
            // control, alt, shift.
            int mod = int.Parse(restoreKey[0]);

            sb.Append(",");
            if ((mod & (int)ModifierKeysEx.MOD_CONTROL) == (int)ModifierKeysEx.MOD_CONTROL)
            {
                sb.Append("1");
            }
            else
            {
                sb.Append("0");
            }

            sb.Append(",");
            if ((mod & (int)ModifierKeysEx.MOD_ALT) == (int)ModifierKeysEx.MOD_ALT)
            {
                sb.Append("1");
            }
            else
            {
                sb.Append("0");
            }

            sb.Append(",");
            if ((mod & (int)ModifierKeysEx.MOD_SHIFT) == (int)ModifierKeysEx.MOD_SHIFT)
            {
                sb.Append("1");
            }
            else
            {
                sb.Append("0");
            }

            return sb.ToString();
        }
    }
}
