/*
 * Formats a play-time count as localized hours, minutes and seconds text. The divisors are 3600
 * and 60, so the count is treated as seconds. Convert serves data binding with a boxed double.
 * ConvertTimeSpan does the same for a long, using integer remainders.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
namespace Ixtelin.Evnelia.Toolkit.Converters
{
    using Ixtelin.Evnelia.Services;
    using System;
    using System.Globalization;
    using System.Text;
    using System.Windows.Data;
    public class GamePlayTimeConverter : IValueConverter
    {
        private const long OneHour = 60 * 60;
        private const long OneMinute = 1 * 60 * 1;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unbox requires a boxed double; a boxed int or long throws InvalidCastException.
            double totalTicks = (double)value;
        	if (totalTicks == 0)
        		return "--";
        	StringBuilder sb = new StringBuilder();
        	// For example, 3725 gives hours 1, minutes (3725 - 3600) / 60 = 2 after the byte cast
        	// truncates, and seconds 5, so the result is "1 {HourTitle} 2 {MinTitle} 5
        	// {SecondTitle}".
        	if (totalTicks >= OneHour)
            {
                long hours = (long)(totalTicks / OneHour);
                byte minutes = (byte)((totalTicks - hours * OneHour) / OneMinute);
                // The byte cast truncates any fraction of a second in this branch, while the other
                // branches round it with "N0".
                byte seconds = (byte)(totalTicks - hours * OneHour - minutes * OneMinute);
                sb.Append(string.Format("{0} {1}", hours.ToString(), UtilityHelper.GetStringResources("HourTitle")));
                sb.Append(string.Format(" {0} {1}", minutes.ToString(), UtilityHelper.GetStringResources("MinTitle")));
                sb.Append(string.Format(" {0} {1}", seconds.ToString("N0"), UtilityHelper.GetStringResources("SecondTitle")));
            }
            else if (totalTicks >= OneMinute)
            {
                byte minutes = (byte)(totalTicks / OneMinute);
                // Seconds stays a double here. For 90.6, minutes is 1 and 30.6 prints as "31"
                // through N0 rounding.
                var seconds = totalTicks - minutes * OneMinute;

                sb.Append(string.Format("{0} {1}", minutes.ToString(), UtilityHelper.GetStringResources("MinTitle")));
                sb.Append(string.Format(" {0} {1}", seconds.ToString("N0"), UtilityHelper.GetStringResources("SecondTitle")));
            }
            else
            {
                // Values under 60, including negatives, land here as a single seconds figure.
                sb.Append(string.Format("{0} {1}", totalTicks.ToString("N0"), UtilityHelper.GetStringResources("SecondTitle")));
            }
            return sb.ToString();
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Unlike Convert, zero is not special-cased here and prints as "0 {SecondTitle}".
        /// </summary>
        public string ConvertTimeSpan(long totalTicks)
        {
            StringBuilder sb = new StringBuilder();
            if (totalTicks >= OneHour)
            {
                long seconds = totalTicks % OneMinute;
                // The remainder by OneHour is taken first and then divided. For 3725, 3725 % 3600
                // = 125 and 125 / 60 = 2.
                byte minutes = (byte)(totalTicks % OneHour / OneMinute);
                long hours = totalTicks / OneHour;

                sb.Append(string.Format("{0} {1}", hours.ToString(), UtilityHelper.GetStringResources("HourTitle")));
                sb.Append(string.Format(" {0} {1}", minutes.ToString(), UtilityHelper.GetStringResources("MinTitle")));
                sb.Append(string.Format(" {0} {1}", seconds.ToString(), UtilityHelper.GetStringResources("SecondTitle")));
            }
            else if (totalTicks >= OneMinute)
            {
                long seconds = totalTicks % OneMinute;
                byte minutes = (byte)(totalTicks / OneMinute);

                sb.Append(string.Format("{0} {1}", minutes.ToString(), UtilityHelper.GetStringResources("MinTitle")));
                sb.Append(string.Format(" {0} {1}", seconds.ToString(), UtilityHelper.GetStringResources("SecondTitle")));
            }
            else
            {
                sb.Append(string.Format("{0} {1}", totalTicks, UtilityHelper.GetStringResources("SecondTitle")));
            }
            return sb.ToString();
        }
        
    }
}
