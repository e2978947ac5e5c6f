/*
 * Two hook states; Open is 0 and thus the default.
 */
namespace Ixtelin.Evnelia.Model.Core
{
    public enum HookState
    {
        Open,
        Close
    }
}
