/*
 * Event data carrying the SyncingGameSaveProcessMode chosen when the view closes.
 */
using System;

namespace Ixtelin.Evnelia.Model.Utilities
{
    public class SyncingGameSaveTipVMCloseEventArgs : EventArgs
    {
        /*
        * Event:
        *      ViewClosed
        * 
        * mode:    云存档同步过程中，玩家主动跳过的状态
        * 
        */
        public SyncingGameSaveProcessMode Mode { get; set; }

        /// <summary>
        /// Leaves Mode at the enum's default value, zero.
        /// </summary>
        public SyncingGameSaveTipVMCloseEventArgs()
        {

        }
        public SyncingGameSaveTipVMCloseEventArgs(SyncingGameSaveProcessMode mode)
        {
            this.Mode = mode;
        }


    }
}
