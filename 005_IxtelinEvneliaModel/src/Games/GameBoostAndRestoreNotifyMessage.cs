/*
 * Message carrying a boost-or-restore state plus three flags about where the action came from. The
 * two shorter constructors chain into the four-argument one, so any flag a caller does not pass
 * defaults to false.
 */
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Model.Games
{
    public class GameBoostAndRestoreNotifyMessage
    {
        public Ixtelin.Evnelia.Model.Core.BoostOrRestoreState State { get; set; }

        public bool IsStartFromLauncher { get; set; }

        public bool IsStartingWithWindows { get; set; }
        
        public bool IsBoostFromSystemTrayWindow { get; set; }

        /// <summary>
        /// Shorthand for the full constructor with the last two flags false, e.g. (state, true)
        /// gives launcher true, Windows false, tray false.
        /// </summary>
        public GameBoostAndRestoreNotifyMessage(Ixtelin.Evnelia.Model.Core.BoostOrRestoreState state, bool isStartFromLauncher)
            : this(state, isStartFromLauncher, false,false)
        {
        }

        public GameBoostAndRestoreNotifyMessage(Ixtelin.Evnelia.Model.Core.BoostOrRestoreState state, bool isStartFromLauncher, bool isStartingWithWindows)
            : this(state, isStartFromLauncher, isStartingWithWindows, false)
        {
        }

        /// <summary>
        /// Only constructor that assigns the properties; both shorter overloads route here.
        /// </summary>
        public GameBoostAndRestoreNotifyMessage(Ixtelin.Evnelia.Model.Core.BoostOrRestoreState state, bool isStartFromLauncher, bool isStartingWithWindows,bool isBoostFormSystemTrayWindow)
        {
            State = state;
            IsStartFromLauncher = isStartFromLauncher;
            IsStartingWithWindows = isStartingWithWindows;
            IsBoostFromSystemTrayWindow = isBoostFormSystemTrayWindow;
        }

    }
}
