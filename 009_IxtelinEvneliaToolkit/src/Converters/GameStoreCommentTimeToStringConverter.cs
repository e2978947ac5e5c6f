/*
 * Shows how long ago a comment was posted, measured against the game store server's clock rather
 * than the local one. It accepts a DateTime or a nullable DateTime. It fetches the server time on
 * every conversion and returns the input unchanged when that call fails or either time is missing.
 * Results are "less than a minute" for future or very recent times, hours and minutes with an
 * "ago" suffix up to a day, and the full date beyond that.
 */
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.SSO;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
namespace Ixtelin.Evnelia.Toolkit.Converters
{
    using System.Text;
    public class GameStoreCommentTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? cmtTime = null;
            DateTime? serverTime = null;
            if (value is DateTime)
            {
            	cmtTime = (DateTime)value;
            }
            else if (value is Nullable<DateTime>)
            {
	            cmtTime = (Nullable<DateTime>)value;
            }
            try
            {
                // A new client is built for each call, so each bound item causes its own
                // server-time request.
                var client = new GameStoreClientEx(null);
                serverTime = client.GetServerTime();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] get server time failed: {0}", ex));
                return value;
            }
            if (!cmtTime.HasValue || !serverTime.HasValue)
            	return value;

            string lessThanAnMinute =
                UtilityHelper.GetStringResources("LessThanAMinutesTitle");
            // A comment time at or after the server time, such as one caused by clock skew, is
            // shown as less than a minute rather than as a negative span.
            if (cmtTime.Value >= serverTime.Value)
            	return lessThanAnMinute;
            
            TimeSpan span = serverTime.Value - cmtTime.Value;
            if (span < TimeSpan.FromMinutes(1.0))
            {
                return lessThanAnMinute;
            }
            if (span > TimeSpan.FromDays(1))
            	return cmtTime.Value.ToString("f", CultureInfo.DefaultThreadCurrentUICulture);
            
            string h = UtilityHelper.GetStringResources("HourTitle");
            string m = UtilityHelper.GetStringResources("MinTitle");
            string ag = UtilityHelper.GetStringResources("AgoTitle");
            var sb = new StringBuilder();
            // Only Hours and Minutes are printed, and zero parts are skipped. A span of exactly
            // 1:00 gives "1 {HourTitle} {AgoTitle}".
            if (span.Hours > 0)
            {
                sb.Append(string.Format("{0} {1} ", span.Hours, h));
            }
            if (span.Minutes > 0)
            {
                sb.Append(string.Format("{0} {1} ", span.Minutes, m));
            }
            sb.Append(ag);
            return sb.ToString();
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
