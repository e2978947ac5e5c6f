/*
 * Event data with one boolean, set by the constructor, saying whether to go into offline mode.
 */
using System;

namespace Ixtelin.Evnelia.Model.System
{
    public class GoOfflineModeEventArgs : EventArgs
    {
        public bool GoOfflineMode { get; set; }

        public GoOfflineModeEventArgs(bool goOfflineMode)
        {
            GoOfflineMode = goOfflineMode;
        }
    }
}
