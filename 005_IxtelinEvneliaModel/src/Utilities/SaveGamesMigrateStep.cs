/*
 * Save-migration steps from Login (0) to Finish (5), with the failure and space checks between.
 */
namespace Ixtelin.Evnelia.Model.Utilities
{
    public enum SaveGamesMigrateStep
    {
        Login,
        GetTargetAcountInfoFailed,
        SpaceEnough,
        SpaceNotEnough,
        Migrate,
        Finish
    }
}
