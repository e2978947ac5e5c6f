/*
 * Two states of a device feedback form: idle, or a submission in progress.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    public enum VMDeviceFeedbackStatuses
    {
        Normal,
        Submiting
    }
}
