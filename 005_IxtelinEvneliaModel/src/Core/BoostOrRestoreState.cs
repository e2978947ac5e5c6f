/*
 * Progress and completion states for both boosting and restoring.
 */
namespace Ixtelin.Evnelia.Model.Core
{
    public enum BoostOrRestoreState
    {
        Boosting,
        Boosted,
        Restoring,
        Restored,
    }
}
