/*
 * Two-state outcome enum; Failed is 0, so it is the default of any unset value.
 */
namespace Ixtelin.Evnelia.Services.System
{
    public enum CouldSyncStatus
    {
        Failed,
        Succeed
    };
}
