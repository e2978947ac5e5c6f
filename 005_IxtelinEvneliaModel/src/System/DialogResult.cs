/*
 * Dialog outcome; Cancel is 0, so an unset result reads as Cancel.
 */
namespace Ixtelin.Evnelia.Model.System
{
    public enum DialogResult
    {
        Cancel,
        Confirm
    }
}
