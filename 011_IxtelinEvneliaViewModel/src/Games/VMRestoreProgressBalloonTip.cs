/*
 * Adds nothing to the progress and tip properties it inherits.
 */
namespace Ixtelin.Evnelia.ViewModel.Games
{
    public class VMRestoreProgressBalloonTip : VMBoostAndRestoreProgress
    {
    }
}
