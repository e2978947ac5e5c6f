/*
 * Splits a save-game location between a folder and a file name for two-way binding. Convert joins
 * the two bound strings into one path. ConvertBack splits a typed path back into a folder part and
 * a file part.
 */
namespace Ixtelin.Evnelia.View.Utilities
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows.Data;
    using Ixtelin.Evnelia.Toolkit.Helper;

    public class GameSavePathMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing, null or absent value becomes an empty string, so a short values array
            // never throws. A non-string value would fail the cast.
            var pathInfo_0 = values.Length < 1 ? string.Empty : (string)values[0] ?? string.Empty;
            var pathInfo_1 = values.Length < 2 ? string.Empty : (string)values[1] ?? string.Empty;

            var combinedPath = PathHelper.Combine(new[] { pathInfo_0, pathInfo_1 });
            // The combined path is returned only when the file part has non-whitespace text;
            // otherwise the folder is returned as it stands.
            return !string.IsNullOrWhiteSpace(pathInfo_1) ? combinedPath : pathInfo_0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var input = (string)value ?? string.Empty;
            input = input.Trim();

            var pathInfo = new object[] { string.Empty, string.Empty };
            // The greedy dir group runs up to the last slash or backslash and keeps it. For
            // example, "C:\Saves\slot1.sav" gives "C:\Saves\" and "slot1.sav". The file part needs
            // a dot with text on both sides.
            var match = Regex.Match(input, @"^(?<dir>.+[\\/])(?<file>[^\\/]+[.][^\\/]+)$"); //dir may contain '\\'

            if (match.Success)
            {
                pathInfo[0] = match.Groups["dir"].Value;
                pathInfo[1] = match.Groups["file"].Value;
            }
            else
            {
                // With no dotted file name after the last separator, the whole trimmed input is
                // treated as the folder, and the file part stays empty.
                pathInfo[0] = input;
            }

            return pathInfo;
        }
    }
}
