/*
 * Formats dates for WPF bindings with the default thread UI culture, ignoring the binding's
 * culture argument, and parses text back.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Ixtelin.Evnelia.Toolkit.Converters
{
	public class DateTimeToStringConverter : IValueConverter
	{
		public Object Convert( Object value, Type targetType, Object parameter, CultureInfo culture )
		{
			DateTime? date = null;
			if ( value is DateTime )
			{
				date = ( DateTime )value;
			}
			else if ( value is DateTime? )
			{
				date = value as DateTime?;
			}

			// Non-date values, including null, pass through unchanged.
			if (!date.HasValue)
			{
				return value;
			}

			// A string parameter serves as the format pattern.
			if( parameter is String )
			{
				return date.Value.ToString( parameter as String, CultureInfo.DefaultThreadCurrentUICulture );
			}
			else
			{
				return date.Value.ToString( CultureInfo.DefaultThreadCurrentUICulture );
			}
		}

		public Object ConvertBack( Object value, Type targetType, Object parameter, CultureInfo culture )
		{
			// Null becomes DateTime.MinValue; unparseable text makes Parse throw.
			if ( value == null )
				return DateTime.MinValue;

			return DateTime.Parse( value.ToString() );
		}
	}
}
