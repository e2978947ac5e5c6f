/*
 * Carries one progress value, a percentage per its comment, for the defrag progress event.
 */
using System;

namespace Ixtelin.Evnelia.Services.Core
{
    public class DefragProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 当前进度百分比
        /// </summary>
        public int Progress { get; private set; }

        public DefragProgressChangedEventArgs(int progress)
        {
            Progress = progress;
        }
    }
}
