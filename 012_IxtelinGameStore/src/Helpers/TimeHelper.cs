using System;

namespace Ixtelin.GameStore.Helpers
{
    internal static class TimeHelper
    {
        /// <summary>
        /// The store sends its times in UTC; a time without a kind is taken as UTC.
        /// </summary>
        public static DateTime ConvertToLocalTime(DateTime serverTime)
        {
            if (serverTime == DateTime.MinValue || serverTime == DateTime.MaxValue)
            {
                return serverTime;
            }
            return serverTime.Kind == DateTimeKind.Local ? serverTime : DateTime.SpecifyKind(serverTime, DateTimeKind.Utc).ToLocalTime();
        }

        public static DateTime? ConvertToLocalTime(DateTime? serverTime)
        {
            return serverTime.HasValue ? ConvertToLocalTime(serverTime.Value) : (DateTime?)null;
        }
    }
}
