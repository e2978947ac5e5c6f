/*
 * Renders DateTime values as yyyy-MM-ddTHH:mm:ssZ text under a fixed en-US culture; the Z is
 * written literally, so no UTC conversion happens here.
 */
using System;
using System.Globalization;

namespace Ixtelin.Evnelia.Services.BigData
{
    public static class DCSFormater
    {
        static readonly CultureInfo CultureInfo = new CultureInfo("en-US");

        public static string FormatDate(DateTime date)
        {
            return date.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo);
        }

        internal static string GetUtcNow()
        {
            return FormatDate(Helper.DateTimeHelper.GetGlobalTime());
        }
    }
}
