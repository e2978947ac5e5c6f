/*
 * Turns a score into a background brush for WPF bindings. The value's text is parsed as an integer
 * and mapped by threshold to green, goldenrod or red.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Ixtelin.Evnelia.View.GameStore.Converters
{
    public class ScoreToBackgroundConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value gets light green, which differs from the plain green used when parsing
            // fails.
            if (value == null)
            {
                return new SolidColorBrush(Colors.LightGreen);
            }

            int score =0;
            if (int.TryParse(value.ToString(),out score))
            {
                // Thresholds: 75 and up is green, 50 to 74 is goldenrod, and below 50, including
                // negatives, is red; e.g. 62 gives goldenrod.
                if (score >= 75)
                {
                     return new SolidColorBrush(Colors.Green);
                }
                else if (score >= 50)
                {
                    return new SolidColorBrush(Colors.Goldenrod);
                }
                else
                {
                    return new SolidColorBrush(Colors.Red);
                }
            }
            // Text that is not an integer, such as "7.5" or "N/A", falls back to green.
            return new SolidColorBrush(Colors.Green);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
