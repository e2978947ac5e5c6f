/*
 * Message carrying a map from SystemNavigation entries to lock flags; the constructor stores the
 * caller's dictionary reference, not a copy.
 */
using System.Collections.Generic;

namespace Ixtelin.Evnelia.Model.System
{
    public class LockNavigationMessage
    {
        public Dictionary<SystemNavigation, bool> LockedUIContainer { get; private set; }

        public LockNavigationMessage(Dictionary<SystemNavigation, bool> _lockedUIContainer)
        {
            LockedUIContainer = _lockedUIContainer;
        }
    }
}
