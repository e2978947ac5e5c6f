/*
 * Adds up the Count of every Rating in a bound collection. When there is nothing to count, it
 * returns a fallback number taken from the ConverterParameter.
 */
using Ixtelin.GameStore.Models;
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace Ixtelin.Evnelia.Toolkit.Converters {
	public class RatingsToRatingCountConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var defaultValue = 0;
			// The fallback is the parameter parsed as an int, or 0 if the parameter is missing or
			// not numeric.
			if (!int.TryParse((parameter ?? string.Empty).ToString(), out defaultValue)) {
				defaultValue = 0;
			}
			if (value == null) {
				return defaultValue;
			}
			if (!(value is IEnumerable)) {
				throw new ArgumentException("value must be IEnumerable");
			}
			var ratings = (IEnumerable)value;
			if (ratings == null) {
				return defaultValue;
			}
			var count = 0;
			// Items that are not Rating are skipped.
			foreach (var rating in ratings) {
				if (rating is Rating) {
					count += ((Rating)rating).Count;
				}
			}
			// A total of 0 is replaced by the fallback, so a parameter of "5" with no ratings
			// gives 5.
			return count != 0 ? count : defaultValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
