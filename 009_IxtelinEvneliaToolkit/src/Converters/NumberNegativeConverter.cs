using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    /// <summary>
    /// Negates a number (e.g. a width bound as the start of a slide from the left); back converts the same way.
    /// </summary>
    public class NumberNegativeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var negative = -System.Convert.ToDouble(value, culture);
            return targetType == null || targetType == typeof(object) ? negative : System.Convert.ChangeType(negative, targetType, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
