/*
 * Game cover kinds: icon, default or custom image, and VR.
 */
namespace Ixtelin.Evnelia.Model.Core
{
    public enum GameCoverType
    {
        Icon,
        DefaultCover,
        CustomCover,
        VR
    }
}
