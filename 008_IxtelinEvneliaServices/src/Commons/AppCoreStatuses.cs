/*
 * Two states of the app core: not yet initialized, then initialized.
 */
namespace Ixtelin.Evnelia.Services.Commons
{
    public enum AppCoreStatuses
    {
        Uninitialized,
        Initialized
    }
}
