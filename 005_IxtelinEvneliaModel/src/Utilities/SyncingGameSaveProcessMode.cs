/*
 * Choices while saves sync: wait, run the game now, or sync completed.
 */
namespace Ixtelin.Evnelia.Model.Utilities
{
    public enum SyncingGameSaveProcessMode
    {
        WaitForCompleted,
        RunGameImmediate,
        SyncCompleted
    }
}
