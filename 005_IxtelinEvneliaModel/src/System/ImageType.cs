/*
 * Image formats: BMP 0, JPEG 1, PNG 3; value 2 has no name.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum ImageType
    {
        BMP,
        JPEG,
        PNG = 3
    }
}
