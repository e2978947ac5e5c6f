namespace Ixtelin.Evnelia.ViewModel.Settings
{
    /// <summary>
    /// Defind view modes of VMEditClient.
    /// </summary>
    public enum VMEditClientViewModes
    {
        Setup,
        Edit
    }
}
