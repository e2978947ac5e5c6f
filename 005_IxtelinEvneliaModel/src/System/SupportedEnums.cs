/*
 * Lists detected Windows versions and the app's network state.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum OSVersion
    {
        /// <summary>
        /// None has the value zero, the default for an unset field.
        /// </summary>
        None,
        Windows2000,
        XP,
        Windows2003,
        Vista,
        Win7,
        Win8,
        WindowBlue,
        Win10,
    }

    public enum NetworkStatus
    {
        Offline,
        Online,
        Transmitting
    }
}
