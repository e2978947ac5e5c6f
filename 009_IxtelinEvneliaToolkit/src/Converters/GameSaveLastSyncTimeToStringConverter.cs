/*
 * Formats a game save's last sync time as a short date, or as a status word for the special
 * values. The culture used for the date is found once and kept in a static field that all
 * instances share.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace Ixtelin.Evnelia.Toolkit.Converters {
	public class GameSaveLastSyncTimeToStringConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// The value must be a DateTime or null, because the unboxing cast accepts nothing
			// else.
			var time = (DateTime?)value;
			if (time == null || !time.HasValue) {
				return UtilityHelper.GetStringResources("NoneTitle");
			}
			// DateTime.MinValue is treated as a sync still running, so it shows the
			// "InProgressTitle" text plus "...".
			if (time.Value.Equals(DateTime.MinValue)) {
				return UtilityHelper.GetStringResources("InProgressTitle") + "...";
			}
			// The culture is looked up on the first formatted date and reused after that. It is
			// read from CultureInfo's non-public static UserDefaultCulture property through
			// reflection, and InstalledUICulture is the fallback when that returns null.
			if (DateTimeCulture == null) {
				DateTimeCulture = (CultureInfo)typeof(CultureInfo).GetProperty("UserDefaultCulture", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				if (DateTimeCulture == null) {
					DateTimeCulture = CultureInfo.InstalledUICulture;
				}
			}
			// The "d" short date pattern of the cached culture is used, not the binding's culture
			// argument.
			return time.Value.ToString("d", DateTimeCulture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// This field is static, so every converter instance shares the one cached culture.
		/// </summary>
		static CultureInfo DateTimeCulture = null;
	}
}
