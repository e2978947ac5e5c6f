/*
 * Declares the state values a StoryboardFillAction callback receives, together with the
 * StoryboardExecutor it is called for.
 */
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.Toolkit.Windows
{
    public enum StoryboardExecuteStates
    {
        Completed,
        ElementUnloaded,
        StoryboardRemoved,
        Stoped,
        Forever
    }

    public delegate void StoryboardFillAction(StoryboardExecutor executor, StoryboardExecuteStates state);
}
