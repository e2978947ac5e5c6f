/*
 * Picks one of two application-wide resources from a bool-like value. The value's ToString() must
 * parse as a bool: true returns the "Boost_FilterTitle4" resource and false returns
 * "Boost_FilterTitle5", as whatever object the dictionary holds.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixtelin.Evnelia.Toolkit.Converters {
	public class ProcessTypeConverter : IValueConverter {
		public ProcessTypeConverter() { }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return (bool.Parse(value.ToString()))
					   ? System.Windows.Application.Current.Resources["Boost_FilterTitle4"]
					   : System.Windows.Application.Current.Resources["Boost_FilterTitle5"];
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new System.NotImplementedException();
		}
	}
}
