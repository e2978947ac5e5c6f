/*
 * Carries the log path that NativeSDKService's crash callback receives to NativeDllCrashed
 * subscribers, fixed at construction.
 */
using System;

namespace Ixtelin.Evnelia.Services.Core
{
    public class NativeDllCrashedEventArgs : EventArgs
    {
        /// <summary>
        /// 崩溃日志文件路径
        /// </summary>
        public string LogFilePath { get; private set; }

        public NativeDllCrashedEventArgs(string logFilePath)
        {
            LogFilePath = logFilePath;
        }
    }
}
