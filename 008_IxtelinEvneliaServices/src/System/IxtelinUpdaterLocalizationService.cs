using Microsoft.Win32;
using Ixtelin.Evnelia.Model.System;
using System;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.Services.System
{
    public static class IxtelinUpdaterLocalizationService
    {
        private static readonly Dictionary<LanguageType, Tuple<string, string>> LocalizationPairValues;

        static IxtelinUpdaterLocalizationService()
        {
            LocalizationPairValues = new Dictionary<LanguageType, Tuple<string, string>>();
            LocalizationPairValues.Add(LanguageType.German, new Tuple<string, string>("German", "1031"));
            LocalizationPairValues.Add(LanguageType.English, new Tuple<string, string>("English", "1033"));
            LocalizationPairValues.Add(LanguageType.Spanish, new Tuple<string, string>("Spanish", "1034"));
            LocalizationPairValues.Add(LanguageType.French, new Tuple<string, string>("French", "1036"));
            LocalizationPairValues.Add(LanguageType.Japanese, new Tuple<string, string>("Japanese", "1041"));
            LocalizationPairValues.Add(LanguageType.Korean, new Tuple<string, string>("Korean", "1042"));
            LocalizationPairValues.Add(LanguageType.Portuguese, new Tuple<string, string>("Portuguese", "1046"));
            LocalizationPairValues.Add(LanguageType.Russian, new Tuple<string, string>("Russian", "1049"));
            LocalizationPairValues.Add(LanguageType.SimplifiedChinese, new Tuple<string, string>("Simplified Chinese", "2052"));
            LocalizationPairValues.Add(LanguageType.TraditionalChinese, new Tuple<string, string>("Traditional Chinese", "1028"));
        }


        public static void UpdateLocalizationRegistryKey(LanguageType languageType)
        {
            var localizationPair = LocalizationPairValues[languageType];
            try
            {
                RegistryKey key = null;
                using (key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex", true))
                {
                    if (key == null)
                    {
                        key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    }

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
