/*
 * Estimates current UTC time from a time fetched once from a web service. InitGlobalTime stores
 * that UTC value with the local tick count at the same moment. GetGlobalTime adds the local ticks
 * elapsed since then to the stored value. Until initialisation succeeds, it falls back to the
 * machine's UTC clock.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Ixtelin.Evnelia.Services.Helper
{
    /// <summary>
    /// 获取全球时间的帮助类
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// 初始化全球时间
        /// </summary>
        public static async Task<bool> InitGlobalTime()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    using (var response = await client.GetAsync("http://www.earthtools.org/timezone/40.71417/-74.00639"))
                    {
                        response.EnsureSuccessStatusCode();

                        // Parse xml data
                        var xml = await response.Content.ReadAsStringAsync();

                        // If the root has no utctime element, false is returned and the stored
                        // base values are left untouched.
                        var xmlElement = XDocument.Parse(xml).Root.Element("utctime");
                        if (xmlElement != null)
                        {
                            BaseGlobalTime = DateTime.Parse(xmlElement.Value);
                            // Local ticks captured right after parsing serve as the reference
                            // point for measuring elapsed time.
                            BaseTimeTicks = DateTime.Now.Ticks;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Network errors, non-success status codes, malformed XML and unparsable dates all
                // end here; they are logged and reported as false.
                UtilityHelper.PrintLog(String.Format("[InitGlobalTime] {0}", exc), writable: true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取全球时间
        /// </summary>
        public static DateTime GetGlobalTime()
        {
            // Zero ticks means InitGlobalTime has never stored a base.
            if (BaseTimeTicks == 0) return DateTime.UtcNow;
            // A stored base of 12:00:00 with 90 seconds of local ticks elapsed returns 12:01:30.
            return BaseGlobalTime.AddTicks(DateTime.Now.Ticks - BaseTimeTicks);
        }

        private static long BaseTimeTicks;

        private static DateTime BaseGlobalTime;
    }
}
