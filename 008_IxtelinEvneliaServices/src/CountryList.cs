/*
 * Builds the list once, in the constructor, from the region of every specific culture the runtime
 * knows, keeping one entry per two-letter code and sorting by English name; Countries is set
 * nowhere else.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ixtelin.Evnelia.Model.Settings;
using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Evnelia.Services
{
    /// <summary>
    ///     The countries a user can pick in the profile: ShortName is the two-letter ISO code,
    ///     LongName the country's name, ordered by it.
    /// </summary>
    public class CountryList
    {
        public Country[] Countries { get; private set; }

        public CountryList(LanguageType language)
        {
            // Case-insensitive keys merge cultures that share a region, such as en-US and es-US,
            // into one entry; the last culture seen for a code wins.
            var regions = new Dictionary<string, RegionInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                RegionInfo region;
                try
                {
                    // A culture name that RegionInfo rejects is skipped rather than failing the
                    // whole list.
                    region = new RegionInfo(culture.Name);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                // Only codes of exactly two characters that do not start with a digit become
                // countries.
                if (region.TwoLetterISORegionName.Length == 2 && !char.IsDigit(region.TwoLetterISORegionName[0]))
                {
                    regions[region.TwoLetterISORegionName] = region;
                }
            }
            Countries = regions.Values
                .Select(r => new Country(r.TwoLetterISORegionName, r.EnglishName))
                .OrderBy(c => c.LongName, StringComparer.Ordinal)
                .ToArray();
        }
    }
}
