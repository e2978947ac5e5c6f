/*
 * Holds one piece of a parsed format string; ToString rebuilds a Parameter piece as "{Index}" and
 * any other piece as its Text, or empty when null.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    class FormatPiece
    {
        public FormatPieceCategories Category { get; set; }
        
        public int Index { get; set; }

        public string Text { get; set; }

        public override string ToString()
        {
            if (Category == FormatPieceCategories.Parameter)
                return string.Format("{{{0}}}", Index);
            else
                return Text ?? string.Empty;
        }
    }
}
