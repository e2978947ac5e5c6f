/*
 * Caps a window dimension at a fixed size, choosing width or height by the binding parameter.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows.Data;

#endregion Using Directives

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class WindowMinSizeConverter : IValueConverter
    {
        private const double MIN_WIDTH = 1366;

        private const double MIN_HEIGHT = 728;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var actual = (double)value;
            var screen = 0.0;

            // Any parameter other than "width" is treated as height; a null parameter throws.
            if (parameter.ToString() == "width")
            {
                // Width is the smaller of the actual value and 1366.
                screen = actual < MIN_WIDTH ? actual : MIN_WIDTH;
            }
            else
            {
                // Height first loses 40 units, then is capped: 900 gives 728 and 700 gives 660.
                actual = actual - 40;
                screen = actual < MIN_HEIGHT ? actual : MIN_HEIGHT;
            }

            return screen;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
