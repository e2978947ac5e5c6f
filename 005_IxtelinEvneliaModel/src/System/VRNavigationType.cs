/*
 * VR pages with fixed values, Featured 0 to Guide 3.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum VRNavigationType
    {
        Featured = 0,
        AllVR = 1,
        MyDevices = 2,
        Guide = 3
    }
}
