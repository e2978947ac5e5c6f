/*
 * Red, Green, Blue, then None last, so the default is Red.
 */
namespace Ixtelin.Evnelia.Model.FPS
{
    public enum PrimaryColor
    {
        Red,
        Green,
        Blue,
        None
    }
}
