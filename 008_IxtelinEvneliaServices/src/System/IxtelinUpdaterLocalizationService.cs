/*
 * Writes a chosen language to the local machine registry. A static table, filled once by the
 * static constructor, maps each LanguageType to a display name and a numeric code string.
 * UpdateLocalizationRegistryKey looks up that pair and stores it as two string values under one
 * key, creating the key if it does not exist.
 */
using Microsoft.Win32;
using Ixtelin.Evnelia.Model.System;
using System;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.Services.System
{
    public static class IxtelinUpdaterLocalizationService
    {
        /// <summary>
        /// Item1 is the display name, written as Language, and Item2 is the numeric string, written
        /// as LanguageKey; the table holds ten entries.
        /// </summary>
        private static readonly Dictionary<LanguageType, Tuple<string, string>> LocalizationPairValues;

        static IxtelinUpdaterLocalizationService()
        {
            LocalizationPairValues = new Dictionary<LanguageType, Tuple<string, string>>();
            LocalizationPairValues.Add(LanguageType.de, new Tuple<string, string>("German", "1031"));
            LocalizationPairValues.Add(LanguageType.en, new Tuple<string, string>("English", "1033"));
            LocalizationPairValues.Add(LanguageType.es, new Tuple<string, string>("Spanish", "1034"));
            LocalizationPairValues.Add(LanguageType.fr, new Tuple<string, string>("French", "1036"));
            LocalizationPairValues.Add(LanguageType.ja, new Tuple<string, string>("Japanese", "1041"));
            LocalizationPairValues.Add(LanguageType.ko, new Tuple<string, string>("Korean", "1042"));
            LocalizationPairValues.Add(LanguageType.pt_BR, new Tuple<string, string>("Portuguese", "1046"));
            LocalizationPairValues.Add(LanguageType.ru, new Tuple<string, string>("Russian", "1049"));
            LocalizationPairValues.Add(LanguageType.zh_CN, new Tuple<string, string>("Simplified Chinese", "2052"));
            LocalizationPairValues.Add(LanguageType.zh_TW, new Tuple<string, string>("Traditional Chinese", "1028"));
        }


        public static void UpdateLocalizationRegistryKey(LanguageType languageType)
        {
            // The lookup sits outside the try, so a LanguageType with no entry throws
            // KeyNotFoundException to the caller instead of being swallowed.
            var localizationPair = LocalizationPairValues[languageType];
            // Any registry failure here, such as lacking write access to LocalMachine, is ignored,
            // so callers get no sign that nothing was stored.
            try
            {
                RegistryKey key = null;
                // Opens the key for writing, or creates it with read-write access when it is
                // absent, so the first run makes the path.
                using (key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex", true) ?? Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex", RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (key == null)
                    {
                        key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    }

                    // For LanguageType.de this writes Language = "German" and LanguageKey =
                    // "1031", both as string values.
                    key.SetValue(@"Language", localizationPair.Item1, RegistryValueKind.String);
                    key.SetValue(@"LanguageKey", localizationPair.Item2, RegistryValueKind.String);
                }
            }
            catch
            {

            }
        }
    }
}
