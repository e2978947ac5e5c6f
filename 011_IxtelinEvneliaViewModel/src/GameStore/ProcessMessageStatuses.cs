namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Define process message statuses.
    /// </summary>
    public enum ProcessMessageStatuses
    {
        Begin,
        Success,
        Failed
    }
}
