namespace Ixtelin.CloudDrive.Helpers
{
    /// <summary>
    /// The nShowCmd values of ShellExecute.
    /// </summary>
    public enum ShowCommands
    {
        SW_HIDE = 0
    }
}
