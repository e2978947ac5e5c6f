/*
 * Binds an enum value to a bool by comparing it with the member name given as the converter
 * parameter. ConvertBack turns a true result back into that member, so several controls, each with
 * its own parameter, can share one enum property.
 */
using System;
using System.Windows;
using System.Windows.Data;
namespace Ixtelin.Evnelia.Toolkit.Converters
{
    using System;
    using System.Windows.Data;
    public class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string enumValue = parameter as string;
            if (string.IsNullOrEmpty(enumValue))
            {
                return DependencyProperty.UnsetValue;
            }

            // A value that is not a defined member of its enum type yields UnsetValue. Enum.Parse
            // throws ArgumentException if the parameter names no member of that type.
            if (!System.Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            return Enum.Parse(value.GetType(), enumValue).Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string enumValue = parameter as string;
            // Only a true value selects a member. False returns UnsetValue, so unchecking one
            // option does not overwrite the bound property.
            if (enumValue == null || value.Equals(false))
            {
                return DependencyProperty.UnsetValue;
            }

            return Enum.Parse(targetType, enumValue);
        }
    }
}
