/*
 * Wraps the MonitorProcess that ProcessMonitorService reports for one state change, set once at
 * construction.
 */
using System;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.Core
{
    public class ProcessStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 状态变化的进程（Startup 为 1 表示启动，0 表示退出）
        /// </summary>
        public MonitorProcess Process { get; private set; }

        public ProcessStateChangedEventArgs(MonitorProcess process)
        {
            Process = process;
        }
    }
}
