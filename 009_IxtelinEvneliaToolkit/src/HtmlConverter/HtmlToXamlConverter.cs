/*
 * Converts html to a FlowDocument in two stages: tokenizing runs on a thread-pool task, then
 * BuildDocument walks the tokens once on the awaiting thread. The walk keeps the current
 * Paragraph, a stack of open inline spans paired with their tag names, a flag for visible text
 * seen, and the name of a script or style element being skipped. ReadAttributes turns each tag
 * into a dictionary and moves the shared index past it. AddInline puts each new inline into the
 * innermost open span, or into the paragraph when none is open.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;

namespace Ixtelin.Evnelia.Toolkit.HtmlConverter
{
    /// <summary>
    /// Turns the html of a store text (game description, system requirements) into a FlowDocument:
    /// block tags start paragraphs, b/strong, i/em, u and a format their text, br breaks the line, li gets a bullet,
    /// script and style are dropped. Returns null when the html holds no text.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        /// <summary>
        /// Compared ignoring case. Any opening or closing tag from this set ends the current
        /// paragraph and closes all open spans.
        /// </summary>
        private static readonly HashSet<string> BlockTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "ul", "ol", "tr", "table", "blockquote", "pre"
        };

        public static async Task<FlowDocument> ConvertHtmlToDocument(string html)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                return null;
            }

            // Tokens are read off the UI thread; the document is built on the caller's thread that will own it.
            var tokens = await Task.Run(() => HtmlLexer.Tokenize(html));
            return BuildDocument(tokens);
        }

        private static FlowDocument BuildDocument(List<HtmlToken> tokens)
        {
            var document = new FlowDocument();
            Paragraph paragraph = null;
            var spans = new Stack<Tuple<string, Span>>();
            bool hasText = false;
            string skipUntil = null;

            for (int i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];
                if (token.Type == HtmlTokenType.OpeningTagStart || token.Type == HtmlTokenType.ClosingTagStart)
                {
                    bool closing = token.Type == HtmlTokenType.ClosingTagStart;
                    string tag = token.Text.Substring(closing ? 2 : 1).ToLowerInvariant();
                    // Read before the skip checks, so a skipped tag's attribute tokens are
                    // consumed too; i ends on the tag's closing token.
                    var attributes = ReadAttributes(tokens, ref i);

                    if (skipUntil != null)
                    {
                        // Only the matching closing tag ends skipping. Other tags inside are
                        // ignored, and text inside is dropped by the skipUntil check below.
                        skipUntil = closing && tag == skipUntil ? null : skipUntil;
                        continue;
                    }
                    if (!closing && (tag == "script" || tag == "style"))
                    {
                        skipUntil = tag;
                        continue;
                    }

                    if (BlockTags.Contains(tag))
                    {
                        // Resetting paragraph means the next text starts a new one, so
                        // "<p>a</p><p>b</p>" gives two paragraphs. Text after "</p>" also starts a
                        // new paragraph.
                        paragraph = null;
                        spans.Clear();
                        if (!closing && tag == "li")
                        {
                            paragraph = NewParagraph(document);
                            paragraph.Inlines.Add(new Run("\u2022 "));
                        }
                        else if (!closing && tag.Length == 2 && tag[0] == 'h' && char.IsDigit(tag[1]))
                        {
                            paragraph = NewParagraph(document);
                            paragraph.FontWeight = FontWeights.Bold;
                        }
                        continue;
                    }

                    if (tag == "br")
                    {
                        // A br with no paragraph open creates one, so a leading "<br>" yields an
                        // empty line.
                        paragraph = paragraph ?? NewParagraph(document);
                        AddInline(paragraph, spans, new LineBreak());
                        continue;
                    }

                    if (closing)
                    {
                        // Pops up to and including the nearest span with this name: with a, b and
                        // i open, "</b>" closes i and b. A closing tag not on the stack, such as
                        // "</span>", empties it.
                        while (spans.Count > 0 && spans.Pop().Item1 != tag)
                        {
                        }
                        continue;
                    }

                    // Other opening tags, such as span or img, add no inline; text inside them
                    // still flows into the paragraph.
                    Span span = null;
                    if (tag == "b" || tag == "strong")
                    {
                        span = new Bold();
                    }
                    else if (tag == "i" || tag == "em")
                    {
                        span = new Italic();
                    }
                    else if (tag == "u")
                    {
                        span = new Underline();
                    }
                    else if (tag == "a")
                    {
                        var hyperlink = new Hyperlink();
                        Uri uri;
                        string href;
                        // Only an absolute href is kept; a relative one leaves a hyperlink with no
                        // NavigateUri.
                        if (attributes.TryGetValue("href", out href) && Uri.TryCreate(href, UriKind.Absolute, out uri))
                        {
                            hyperlink.NavigateUri = uri;
                        }
                        span = hyperlink;
                    }

                    if (span != null)
                    {
                        paragraph = paragraph ?? NewParagraph(document);
                        AddInline(paragraph, spans, span);
                        // Pushed after being added, so later inlines nest inside it until its
                        // closing tag.
                        spans.Push(Tuple.Create(tag, span));
                    }
                }
                else if (token.Type == HtmlTokenType.Text && skipUntil == null)
                {
                    // Entities are decoded before whitespace runs collapse: "a&amp;\n  b" becomes
                    // "a& b".
                    var text = Regex.Replace(WebUtility.HtmlDecode(token.Text), @"\s+", " ");
                    // Whitespace between blocks does not open an empty paragraph.
                    if (paragraph == null && string.IsNullOrWhiteSpace(text))
                    {
                        continue;
                    }
                    paragraph = paragraph ?? NewParagraph(document);
                    // Leading spaces are trimmed only from a paragraph's first inline.
                    AddInline(paragraph, spans, new Run(paragraph.Inlines.Count == 0 ? text.TrimStart() : text));
                    // Bullets and line breaks don't set hasText, so "<li></li>" alone gives null.
                    hasText |= !string.IsNullOrWhiteSpace(text);
                }
            }

            return hasText ? document : null;
        }

        private static Dictionary<string, string> ReadAttributes(List<HtmlToken> tokens, ref int i)
        {
            // Names map to empty text until a value follows, so a bare "disabled" gets "", and a
            // repeated name keeps its last value. The loop stops on TagEnd, EmptyTagEnd or EOF,
            // leaving i on that token.
            var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string name = null;
            while (i + 1 < tokens.Count)
            {
                var token = tokens[++i];
                if (token.Type == HtmlTokenType.TagEnd || token.Type == HtmlTokenType.EmptyTagEnd || token.Type == HtmlTokenType.EOF)
                {
                    break;
                }
                if (token.Type == HtmlTokenType.Name)
                {
                    name = token.Text;
                    attributes[name] = string.Empty;
                }
                else if (token.Type == HtmlTokenType.Atom && name != null)
                {
                    attributes[name] = WebUtility.HtmlDecode(token.Text);
                }
            }
            return attributes;
        }

        private static Paragraph NewParagraph(FlowDocument document)
        {
            var paragraph = new Paragraph();
            document.Blocks.Add(paragraph);
            return paragraph;
        }

        private static void AddInline(Paragraph paragraph, Stack<Tuple<string, Span>> spans, Inline inline)
        {
            if (spans.Count > 0)
            {
                spans.Peek().Item2.Inlines.Add(inline);
            }
            else
            {
                paragraph.Inlines.Add(inline);
            }
        }
    }
}
