/*
 * Turns a duration into a day, hour, minute and second phrase, limited to at most seven days.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class TimeSpanToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A long counts as seconds. If FromSeconds overflows, the catch returns the
                // "UnkownTitle" text.
                if (value is long)
                {
                    value = TimeSpan.FromSeconds((long) value);
                }
            }
            catch
            {
                return UtilityHelper.GetStringResources("UnkownTitle");
            }

            // Any value that is not a TimeSpan, such as an int, gives "UnkownTitle". So does a
            // span longer than 7 days; exactly 7 days is still shown.
            if (value == null || !(value is TimeSpan) || (TimeSpan) value > TimeSpan.FromDays(7))
            {
                return UtilityHelper.GetStringResources("UnkownTitle");
            }
            var time = (TimeSpan) value;

            var sb = new StringBuilder();
            if (time.Days > 0)
            {
                sb.Append(time.Days + " " + UtilityHelper.GetStringResources("DayTitle"));
            }
            // Once a larger unit has been written, every smaller unit follows even when it is
            // zero. For example, 1 day and 5 minutes shows as 1 day 0 hours 5 minutes 0 seconds,
            // while 45 seconds shows only the seconds part.
            if (time.Hours > 0 || sb.Length > 0)
            {
                sb.Append((sb.Length > 0 ? " " : "") + time.Hours + " " + UtilityHelper.GetStringResources("HourTitle"));
            }
            if (time.Minutes > 0 || sb.Length > 0)
            {
                sb.Append((sb.Length > 0 ? " " : "") + time.Minutes + " " + UtilityHelper.GetStringResources("MinTitle"));
            }
            sb.Append((sb.Length > 0 ? " " : "") + time.Seconds + " " + UtilityHelper.GetStringResources("SecondTitle"));

            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
