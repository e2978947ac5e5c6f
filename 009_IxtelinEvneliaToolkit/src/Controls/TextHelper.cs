/*
 * Static string extensions for formatting. ParseFormatString scans a format string once, gathering
 * literal characters in a buffer and emitting them as a text piece whenever a {n} parameter or the
 * end is reached. ApplyTextCase maps a TextCases value to casing in the current culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// Splits resource format strings into text and {n} parameter pieces, and applies a TextCases letter case.
    /// </summary>
    internal static class TextHelper
    {
        /// <summary>
        /// "Level {0} of {1}" gives the pieces text "Level ", parameter 0, text " of ", parameter 1.
        /// "{{" and "}}" stand for literal braces; a brace pair that holds no number stays text.
        /// </summary>
        public static List<FormatPiece> ParseFormatString(this string format)
        {
            var pieces = new List<FormatPiece>();
            var text = new StringBuilder();
            int i = 0;
            while (i < format.Length)
            {
                char c = format[i];
                // Doubled braces are checked first, so "{{0}}" gives the text "{0}" and no
                // parameter.
                if ((c == '{' || c == '}') && i + 1 < format.Length && format[i + 1] == c)
                {
                    text.Append(c);
                    i += 2;
                    continue;
                }

                // Only "{" looks for a closing brace; a lone "}" is kept as text.
                int close = c == '{' ? format.IndexOf('}', i + 1) : -1;
                int index;
                // NumberStyles.None takes digits only, so "{}", "{ 0}", "{-1}", "{0:N}" or a
                // number too large for int fail here, and the "{" is kept as text.
                if (close > i + 1 && int.TryParse(format.Substring(i + 1, close - i - 1), NumberStyles.None, CultureInfo.InvariantCulture, out index))
                {
                    // Pending text goes out first so the pieces keep their order.
                    if (text.Length > 0)
                    {
                        pieces.Add(new FormatPiece { Category = FormatPieceCategories.Text, Text = text.ToString() });
                        text.Clear();
                    }
                    pieces.Add(new FormatPiece { Category = FormatPieceCategories.Parameter, Index = index });
                    i = close + 1;
                    continue;
                }

                text.Append(c);
                i++;
            }

            // An empty format gives an empty list.
            if (text.Length > 0)
            {
                pieces.Add(new FormatPiece { Category = FormatPieceCategories.Text, Text = text.ToString() });
            }
            return pieces;
        }

        public static string ApplyTextCase(this string text, TextCases textCase)
        {
            switch (textCase)
            {
                case TextCases.Upper:
                    return text.ToUpper(CultureInfo.CurrentCulture);
                case TextCases.Lower:
                    return text.ToLower(CultureInfo.CurrentCulture);
                case TextCases.Title:
                    // ToTitleCase leaves words written all in capitals as they are: "HELLO world"
                    // gives "HELLO World".
                    return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text);
                default:
                    return text;
            }
        }
    }
}
