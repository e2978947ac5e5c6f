/*
 * Event data carrying a game name, a cancel flag and a nullable sync direction, filled in one
 * constructor call.
 */
using System;

namespace Ixtelin.Evnelia.Model.Utilities
{
    /// <summary>
    /// 云存档和本地文件冲突时的弹窗关闭事件
    /// </summary>
    public class SyncGameSaveConflictEventArgs : EventArgs
    {
        /*
        * Event:
        *      ViewClosed
        *      
        * GameName:                         本次修改的游戏名
        * IsCancelSync:                     是否取消同步
        * SyncDirection:                    本次冲突的云存档方向，如果没有冲突，默认为NULL  
        */
        public string GameName { get; set; }
        public SyncGameSaveDirection? SyncDirection { get; set; }
        public bool IsCancelSync { get; set; }

        /// <summary>
        /// Takes isCancelSync before syncDirection, the reverse of the property order above.
        /// </summary>
        public SyncGameSaveConflictEventArgs(string gameName, bool isCancelSync, SyncGameSaveDirection? syncDirection)
        {
            this.GameName = gameName;
            this.SyncDirection = syncDirection;
            this.IsCancelSync = isCancelSync;
        }
    }


}
