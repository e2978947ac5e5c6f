/*
 * Requests for a VR product wrapper; None (0) is the default.
 */
namespace Ixtelin.Evnelia.Model.VR
{
    public enum VRProductWrapperRequests
    {
        None = 0,
        Cancel = 1,
        Stop = 2,
        Install = 3,
        Update = 4
    }
}
