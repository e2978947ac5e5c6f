/*
 * Builds a cached list of RegionInfo objects from the installed specific cultures. It picks the
 * user's region by matching the Windows geo ID against that list, and the currency region by
 * matching the default user culture's three-letter ISO region name. Both lookups fall back to the
 * "US" region when nothing matches.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Ixtelin.Evnelia.Services.System
{
    public static class SystemGeography
    {
        /// <summary>
        /// The list is both the cache and the lock object. It is filled once and then only read.
        /// </summary>
        private static List<RegionInfo> _allRegionInfos = new List<RegionInfo>();

        public static List<RegionInfo> GetAllRegionInfos()
        {
            // The cultures are enumerated on every call, even when the cache is already filled.
            var cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures);
            lock (_allRegionInfos)
            {
                // If every culture failed, the list stays empty and the next call tries again.
                if (_allRegionInfos.Count == 0)
                {
                    foreach (var culture in cultures)
                    {
                        try
                        {
                            // Cultures whose LCID cannot make a RegionInfo throw and are skipped.
                            // Several cultures can map to the same region, for example two
                            // languages of one country, so the list can hold duplicates.
                            _allRegionInfos.Add(new RegionInfo(culture.LCID));
                        }
                        catch { }
                    }
                }
            }
            // A copy is returned, so callers can change their list without touching the cache.
            return _allRegionInfos.ToList();
        }

        public static RegionInfo GetCurrentRegion ()
        {
            var list = GetAllRegionInfos();
            var geoId = GetUserGeoID();
            // The first entry with the matching GeoId wins among duplicates.
            return list.FirstOrDefault((p) => { return p.GeoId == geoId; }) ?? new RegionInfo("US");
        }

        public static RegionInfo GetCurrentCurrency()
        {
            // The non-public static property UserDefaultCulture is read through reflection.
            var culture = (CultureInfo)typeof(CultureInfo).GetProperty("UserDefaultCulture", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var region = new RegionInfo(culture.LCID);
            return GetAllRegionInfos().FirstOrDefault((p) => { return p.ThreeLetterISORegionName == region.ThreeLetterISORegionName; }) ?? new RegionInfo("US");
        }

        [DllImport("kernel32.dll")]
        private static extern int GetUserGeoID(int sysGeoClass);

        /// <returns>user's physical location</returns>
        private static int GetUserGeoID()
        {
            return GetUserGeoID(16);
        }
    }
}
