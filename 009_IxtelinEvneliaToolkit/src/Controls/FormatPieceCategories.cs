/*
 * Internal enum telling literal text pieces apart from parameter pieces.
 */
namespace Ixtelin.Evnelia.Toolkit.Controls
{
    internal enum FormatPieceCategories
    {
        Text,
        Parameter
    }
}
