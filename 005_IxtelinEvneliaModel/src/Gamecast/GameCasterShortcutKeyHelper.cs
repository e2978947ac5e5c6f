/*
 * Turns a stored shortcut string of four comma-separated integers into display text such as
 * Ctrl+Alt+F5. Field 0 is a Win32 virtual-key code, and fields 1 to 3 are Ctrl, Alt and Shift
 * flags, each counted when greater than zero. Modifiers come first in a fixed order, then the key,
 * joined by plus signs.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace Ixtelin.Evnelia.Model.Gamecast
{
    public static class GameCasterShortcutKeyHelper
    {
        public static string GetShortcutKeyText(string shortcutKey)
        {
            // Null becomes empty, which splits into one field and fails the count check; any count
            // other than four also yields an empty string.
            string[] values = (shortcutKey ?? string.Empty).Split(',');
            if (values.Length != 4)
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();

            // ctrl
            int value = 0;
            // A field that fails to parse leaves value at zero, so garbage reads as off rather
            // than throwing.
            int.TryParse(values[1], out value);
            if (value > 0)
            {
                builder.Append("Ctrl");
            }

            // alt
            value = 0;
            int.TryParse(values[2], out value);
            if (value > 0)
            {
                // A plus is only inserted after an earlier part, so a lone key or modifier has no
                // separator.
                if (builder.Length > 0)
                    builder.Append("+");
                builder.Append("Alt");
            }

            // shift
            value = 0;
            int.TryParse(values[3], out value);
            if (value > 0)
            {
                if (builder.Length > 0)
                    builder.Append("+");
                builder.Append("Shift");
            }

            // key code
            value = 0;
            // The key code is stored first but shown last; e.g. "116,1,0,1" gives Ctrl+Shift+F5,
            // since virtual key 116 is F5.
            int.TryParse(values[0], out value);
            if (value > 0)
            {
                if (builder.Length > 0)
                    builder.Append("+");

                Key key = KeyInterop.KeyFromVirtualKey(value);
                // OEM and numpad keys show a single character instead of the converter's name;
                // e.g. OemPlus shows as = and numpad Add as +.
                switch (key)
                {
                    case Key.Oem3: // ~
                        builder.Append("`");
                        break;
                    case Key.OemMinus:
                    case Key.Subtract:
                        builder.Append("-");
                        break;
                    case Key.OemPlus:
                        builder.Append("=");
                        break;
                    case Key.Oem4:
                        builder.Append("[");
                        break;
                    case Key.Oem6:
                        builder.Append("]");
                        break;
                    case Key.Oem1:
                        builder.Append(";");
                        break;
                    case Key.Oem7:
                        builder.Append("'");
                        break;
                    case Key.Oem5:
                        builder.Append("\\");
                        break;
                    case Key.OemComma:
                        builder.Append(",");
                        break;
                    case Key.OemPeriod:
                    case Key.Decimal:
                        builder.Append(".");
                        break;
                    case Key.Oem2:
                    case Key.Divide:
                        builder.Append("/");
                        break;
                    case Key.Multiply:
                        builder.Append("*");
                        break;
                    case Key.Add:
                        builder.Append("+");
                        break;
                    default:
                        // Every other key takes its invariant KeyConverter name, so the text does
                        // not vary with the UI culture.
                        KeyConverter converter = new KeyConverter();
                        builder.Append(converter.ConvertToInvariantString(key));
                        break;
                }
            }

            return builder.ToString();
        }
    }
}
