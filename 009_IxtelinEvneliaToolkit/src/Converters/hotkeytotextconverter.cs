/*
 * Turns a stored hotkey string such as "6+44" into readable text. The first number is a
 * ModifierKeys flag value, the second is a Key value, and 0 in either place means none.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using System.Windows.Input;
using Ixtelin.Evnelia.Services;

namespace Ixtelin.Evnelia.Toolkit.Converters {
	public class HotKeyToTextConverter : IValueConverter {
		public HotKeyToTextConverter() { }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			string disabledTitle = UtilityHelper.GetStringResources("NoneTitle");
			// Spaces are removed and the string is split on '+'. Only the first two parts are used
			// after that.
			var keys = (value as string ?? string.Empty).Replace(" ", string.Empty).Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
			if (keys.Length == 0) {
				return disabledTitle;
			}
			// A single part is read as a key code, not as modifiers.
			if (keys.Length == 1) {
				if (keys[0] == "0") {
					return disabledTitle;
				}
				return GetKeyName(keys[0]);
			}
			if (keys[0] == "0" && keys[1] == "0") {
				return disabledTitle;
			}
			// When there are no modifiers, only the key name is shown. When there is no key, only
			// the modifier text is shown.
			if (keys[0] == "0") {
				return GetKeyName(keys[1]);
			}
			// For example, "6+44" is Control|Shift with Key.A, which becomes "Ctrl + Shift + A".
			var txt = new StringBuilder(GetModifierKeysName(keys[0]));
			if (keys[1] != "0") {
				txt.Append(" + ");
				txt.Append(GetKeyName(keys[1]));
			}
			return txt.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Punctuation and numpad operator keys are shown as the character they produce. Numpad and
		/// main-row keys share the same character, and OemPlus shows as "=", its unshifted
		/// character. All other keys use the KeyConverter's invariant name. The value must be
		/// numeric text, because int.Parse throws otherwise.
		/// </summary>
		public static string GetKeyName(string keyValue) {
			var key = int.Parse(keyValue);
			switch (key) {
				case (int)Key.OemTilde:
					return "`";
				case (int)Key.OemMinus:
				case (int)Key.Subtract:
					return "-";
				case (int)Key.OemPlus:
					return "=";
				case (int)Key.OemOpenBrackets:
					return "[";
				case (int)Key.OemCloseBrackets:
					return "]";
				case (int)Key.OemSemicolon:
					return ";";
				case (int)Key.OemQuotes:
					return "'";
				case (int)Key.OemPipe:
					return "\\";
				case (int)Key.OemComma:
					return ",";
				case (int)Key.OemPeriod:
				case (int)Key.Decimal:
					return ".";
				case (int)Key.OemQuestion:
				case (int)Key.Divide:
					return "/";
				case (int)Key.Multiply:
					return "*";
				case (int)Key.Add:
					return "+";
			}
			return _keyConverter.ConvertToInvariantString(key);
		}

		/// <summary>
		/// Ctrl, Shift and Alt are always written in that order, whatever the bit order, each
		/// followed by " + ". The final separator is then cut off. The Windows flag adds no text.
		/// </summary>
		public static string GetModifierKeysName(string mkeyValue) {
			var mkey = (ModifierKeys)Enum.ToObject(typeof(ModifierKeys), int.Parse(mkeyValue));
			var txt = new StringBuilder();
			if (mkey.HasFlag(ModifierKeys.Control)) {
				txt.Append("Ctrl + ");
			}
			if (mkey.HasFlag(ModifierKeys.Shift)) {
				txt.Append("Shift + ");
			}
			if (mkey.HasFlag(ModifierKeys.Alt)) {
				txt.Append("Alt + ");
			}
			if (txt.Length > 3) {
				txt.Remove(txt.Length - 3, 3);
			}
			return txt.ToString();
		}

		/// <summary>
		/// A single KeyConverter is created once and shared by every call to GetKeyName.
		/// </summary>
		private static KeyConverter _keyConverter = new KeyConverter();
	}
}
