/*
 * Initialization stage enum that defaults to NotInitialized, plus a two-way device scope filter.
 */
namespace Ixtelin.Evnelia.Services.VR
{
    public enum VRServiceStatuses
    {
        NotInitialized,
        Initializing,
        Initialized
    }

    public enum DeviceFilters
    {
        MyDevices,
        AllDevices
    }
}
