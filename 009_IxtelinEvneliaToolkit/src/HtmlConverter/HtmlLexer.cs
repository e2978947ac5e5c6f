/*
 * Tokenizes html in one left-to-right pass. "<!--" yields a Comment token up to "-->". "<" or "</"
 * followed by a letter yields a tag-start token, and ReadTagBody then splits the tag's attributes
 * up to ">" or "/>". Every other character is gathered into Text tokens. No entities are decoded
 * here, and the list always ends with one EOF token.
 */
using System.Collections.Generic;
using System.Text;

namespace Ixtelin.Evnelia.Toolkit.HtmlConverter
{
    internal class HtmlToken
    {
        public HtmlToken(HtmlTokenType type, string text)
        {
            Type = type;
            Text = text;
        }

        public HtmlTokenType Type { get; private set; }

        public string Text { get; private set; }
    }

    /// <summary>
    /// Splits html into the tokens HtmlTokenType describes; inside a tag, names, "=", atom and quoted values.
    /// </summary>
    internal static class HtmlLexer
    {
        public static List<HtmlToken> Tokenize(string html)
        {
            var tokens = new List<HtmlToken>();
            var text = new StringBuilder();
            int i = 0;
            while (i < html.Length)
            {
                if (html[i] == '<' && i + 3 < html.Length && string.CompareOrdinal(html, i, "<!--", 0, 4) == 0)
                {
                    FlushText(tokens, text);
                    int end = html.IndexOf("-->", i + 4, System.StringComparison.Ordinal);
                    // An unclosed comment runs to the end; i then passes Length and the loop
                    // stops.
                    end = end < 0 ? html.Length : end;
                    tokens.Add(new HtmlToken(HtmlTokenType.Comment, html.Substring(i + 4, end - i - 4)));
                    i = end + 3;
                    continue;
                }

                bool closing = html[i] == '<' && i + 1 < html.Length && html[i + 1] == '/';
                int nameStart = i + (closing ? 2 : 1);
                // A "<" not followed by a letter, as in "a < b" or "<3", stays text.
                if (html[i] == '<' && nameStart < html.Length && char.IsLetter(html[nameStart]))
                {
                    FlushText(tokens, text);
                    int nameEnd = ReadName(html, nameStart);
                    // The token keeps the prefix and the name as written, so "</B>" gives
                    // ClosingTagStart "</B".
                    tokens.Add(new HtmlToken(closing ? HtmlTokenType.ClosingTagStart : HtmlTokenType.OpeningTagStart,
                        (closing ? "</" : "<") + html.Substring(nameStart, nameEnd - nameStart)));
                    i = ReadTagBody(html, nameEnd, tokens);
                    continue;
                }

                text.Append(html[i]);
                i++;
            }

            FlushText(tokens, text);
            tokens.Add(new HtmlToken(HtmlTokenType.EOF, string.Empty));
            return tokens;
        }

        /// <summary>
        /// For example, ' href="x" target=_blank&gt;' gives Name href, EqualSign, Atom x, Name
        /// target, EqualSign, Atom _blank and TagEnd, and returns the index after "&gt;".
        /// </summary>
        private static int ReadTagBody(string html, int i, List<HtmlToken> tokens)
        {
            while (i < html.Length)
            {
                char c = html[i];
                if (c == '>')
                {
                    tokens.Add(new HtmlToken(HtmlTokenType.TagEnd, ">"));
                    return i + 1;
                }
                // Checked before the lone "/" case below so that "/>" ends the tag.
                if (c == '/' && i + 1 < html.Length && html[i + 1] == '>')
                {
                    tokens.Add(new HtmlToken(HtmlTokenType.EmptyTagEnd, "/>"));
                    return i + 2;
                }
                if (c == '=')
                {
                    tokens.Add(new HtmlToken(HtmlTokenType.EqualSign, "="));
                    i++;
                }
                else if (c == '"' || c == '\'')
                {
                    int end = html.IndexOf(c, i + 1);
                    // An unclosed quote takes the rest of the input as the value.
                    end = end < 0 ? html.Length : end;
                    tokens.Add(new HtmlToken(HtmlTokenType.Atom, html.Substring(i + 1, end - i - 1)));
                    i = end + 1;
                }
                else if (char.IsWhiteSpace(c) || c == '/')
                {
                    i++;
                }
                else
                {
                    // A word is a value only right after "="; otherwise it is an attribute name.
                    bool isValue = tokens.Count > 0 && tokens[tokens.Count - 1].Type == HtmlTokenType.EqualSign;
                    // Values stop only at whitespace or ">", so "a=b/>" gives the Atom "b/"
                    // followed by TagEnd, not EmptyTagEnd.
                    int end = isValue ? ReadAtom(html, i) : ReadName(html, i);
                    // Forces progress: a character ReadName can't take, such as "!", becomes a
                    // one-character Name.
                    end = end == i ? i + 1 : end;
                    tokens.Add(new HtmlToken(isValue ? HtmlTokenType.Atom : HtmlTokenType.Name, html.Substring(i, end - i)));
                    i = end;
                }
            }
            // Reached only when the input ends inside a tag; no TagEnd token is added then.
            return i;
        }

        private static int ReadName(string html, int i)
        {
            while (i < html.Length && (char.IsLetterOrDigit(html[i]) || html[i] == '-' || html[i] == '_' || html[i] == ':'))
            {
                i++;
            }
            return i;
        }

        private static int ReadAtom(string html, int i)
        {
            while (i < html.Length && !char.IsWhiteSpace(html[i]) && html[i] != '>')
            {
                i++;
            }
            return i;
        }

        private static void FlushText(List<HtmlToken> tokens, StringBuilder text)
        {
            // Empty text is never emitted, so no Text token is empty.
            if (text.Length > 0)
            {
                tokens.Add(new HtmlToken(HtmlTokenType.Text, text.ToString()));
                text.Clear();
            }
        }
    }
}
