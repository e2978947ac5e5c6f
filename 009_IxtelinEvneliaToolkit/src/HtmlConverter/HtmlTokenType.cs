namespace Ixtelin.Evnelia.Toolkit.HtmlConverter
{
    internal enum HtmlTokenType
    {
        /// <summary>
        /// <see cref="Text"/> is "&lt;" plus the tag name.
        /// </summary>
        OpeningTagStart,

        /// <summary>
        /// <see cref="Text"/> is "&lt;/" plus the tag name. However, this symbol (&lt;/) is recognized only if it's the first entity in the token stream or it immediately follows a tag end (the &gt; symbol).
        /// </summary>
        ClosingTagStart,

        /// <summary>
        /// <see cref="Text"/> is "&gt;".
        /// </summary>
        TagEnd,

        /// <summary>
        /// <see cref="Text"/> is "/" plus "&gt;"
        /// </summary>
        EmptyTagEnd,

        /// <summary>
        /// <see cref="Text"/> is "=".
        /// </summary>
        EqualSign,

        /// <summary>
        /// <see cref="Text"/> is a valid html tag/attribute name.
        /// </summary>
        Name,

        /// <summary>
        /// <see cref="Text"/> is an atom value for an attribute, for example: true(as in &lt;hr noshade noShade=1&gt;), #8f0000(as in &lt;font color=#8f0000&gt;).
        /// </summary>
        Atom,

        /// <summary>
        /// A plain text content(not a tag).
        /// </summary>
        Text,

        /// <summary>
        /// Html comment
        /// </summary>
        Comment,

        /// <summary>
        /// The token stream reaches the end.
        /// </summary>
        EOF,
    }
}
