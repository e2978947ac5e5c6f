/*
 * Selects which background shares to cancel: all platforms or a single one.
 */
namespace Ixtelin.Evnelia.Model.Community
{
    public enum CancelBackgrounShareType
    {
        Cancel_All,
        Cancel_Facebook,
        Cancel_Youtube,
        Cancel_Twitter,
    }
    
}
