/*
 * Carries one progress value, a percentage per its comment, for the diagnose progress event.
 */
using System;

namespace Ixtelin.Evnelia.Services.Core
{
    public class DiagnoseProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 当前进度百分比
        /// </summary>
        public int Progress { get; private set; }

        public DiagnoseProgressChangedEventArgs(int progress)
        {
            Progress = progress;
        }
    }
}
