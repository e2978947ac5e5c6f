/*
 * VR library space states; None (0) is the default and Normal is 3.
 */
namespace Ixtelin.Evnelia.Model.VR
{
    public enum VRLibrarySpaceStatuses
    {
        None = 0,
        Caculating = 1,
        CaculateFailed = 2,
        Normal = 3
    }
}
