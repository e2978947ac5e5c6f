/*
 * Turns a duration in seconds into short text: hours and minutes under a day, whole days from one
 * day up.
 */
using Ixtelin.Evnelia.Services;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class SecondToDescriptiveTextConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed double is converted. Any other type, such as an int, is returned
            // unchanged.
            if (value is double)
            {
                TimeSpan time = TimeSpan.FromSeconds((double)value);
                string result;
                if (time.TotalDays < 1)
                {
                    // Under a day, the time is shown as hh:mm plus the hours label, so 5400
                    // seconds becomes "01:30" plus that label.
                    result = string.Format("{0} {1}", time.ToString(@"hh\:mm"), UtilityHelper.GetStringResources("GameStore_CouponHRS"));
                }
                else
                {
                    // Whole days are truncated, not rounded. For example, 200000 seconds is about
                    // 2.31 days and shows as 2 with the plural label, while 1.9 days shows as 1
                    // with the singular one.
                    var days = (int)time.TotalDays;
                    if (days < 2)
                        result = string.Format("{0} {1}", days, UtilityHelper.GetStringResources("GameStore_CouponDay"));
                    else
                        result = string.Format("{0} {1}", days, UtilityHelper.GetStringResources("GameStore_CouponDays"));
                }
                return result;
            }
            return value;            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
