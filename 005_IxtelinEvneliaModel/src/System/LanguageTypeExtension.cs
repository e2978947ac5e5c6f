/*
 * Maps language codes and cultures onto LanguageType values and back to locale strings, and falls
 * back to English for anything unrecognised. String and culture inputs both go through the private
 * ConvertToLanguageType switch. The culture overloads use the culture's Parent name, so "fr-CA"
 * resolves through its parent "fr". ToLanguageName turns enum member names into hyphenated codes.
 */
using System;
using System.Globalization;

namespace Ixtelin.Evnelia.Model.System
{
    public static class LanguageTypeExtension
    {
        /// <summary>
        /// The object's ToString text is parsed as a member name. Unknown text makes Enum.Parse
        /// throw, and a null argument fails on ToString.
        /// </summary>
        public static string ToLanguageName(this object languageType)
        {
            return ((LanguageType)Enum.Parse(typeof(LanguageType), languageType.ToString())).ToLanguageName();
        }

        public static string ToLanguageName(this LanguageType languageType)
        {
            // Example: LanguageType.pt_BR gives "pt_BR", which becomes "pt-BR".
            return Enum.GetName(typeof(LanguageType), (int)languageType).Replace('_', '-');
        }

        public static LanguageType ToLanguage(this string languageType)
        {
            return ConvertToLanguageType(languageType);
        }

        public static LanguageType ToLanguage(this CultureInfo cultureInfo)
        {
            // A neutral culture such as "de" has the invariant culture as its parent, whose name
            // is empty, so it falls to English.
            return ConvertToLanguageType(cultureInfo.Parent.Name);
        }

        public static string ToCultureName(this CultureInfo cultureInfo)
        {
            // These names differ from ToLanguageName's: "pt" gives "pt_BR" with an underscore, and
            // the Traditional Chinese keys give "zh_CHT".
            switch (cultureInfo.Parent.Name)
            {
                case "de": return "de";
                case "en": return "en";
                case "es": return "es";
                case "fr": return "fr";
                case "ja": return "ja";
                case "ko":
                case "kr":
                case "ko-KR": return "ko";
                case "pt": return "pt_BR";
                case "ru": return "ru";
                case "zh":
                case "zh-CHS":
                case "zh-Hans": return "zh_CN";
                case "zh-CHT":
                case "zh-Hant": return "zh_CHT";
                default: return "en";
            }
        }

        private static LanguageType ConvertToLanguageType(string languageType)
        {
            // Matching is exact and case-sensitive, so "DE" or "fr-FR" both fall through to
            // English.
            switch (languageType)
            {
                case "de": return LanguageType.de;
                case "es": return LanguageType.es;
                case "fr": return LanguageType.fr;
                case "ja": return LanguageType.ja;
                case "ko":
                case "kr":
                case "ko-KR": return LanguageType.ko;
                case "pt":
                case "pt-BR": return LanguageType.pt_BR;
                case "ru": return LanguageType.ru;
                case "zh":
                case "zh-CN":
                case "zh-CHS":
                case "zh-Hans": return LanguageType.zh_CN;
                case "zh-CHT":
                case "zh-Hant":
                case "zh-TW": return LanguageType.zh_TW;
                // Listing "en" only documents it; the default already yields English.
                case "en":
                default: return LanguageType.en;
            }
        }
    }
}
