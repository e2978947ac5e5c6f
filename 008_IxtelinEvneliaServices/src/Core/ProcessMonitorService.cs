/*
 * Construction runs two steps in order: InitModule with the inherited crash callback, then Start
 * with the process callback. It throws ArgumentException if either step does not return Success.
 * Each native notification is turned into a MonitorProcess, with the pid as a string, and raised
 * to subscribers; FreeModule stops the monitor.
 */
using System;
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.Core
{
    /// <summary>
    /// 进程监控服务：构造时启动原生监控，进程启动/退出时引发 ProcessStateChanged
    /// </summary>
    public class ProcessMonitorService : NativeSDKService, IProcessMonitorService
    {
        private readonly ProcessMonitorController _processMonitorController;
        /// <summary>
        /// Kept in a field so the delegate given to Start stays referenced for as long as this
        /// service is.
        /// </summary>
        private readonly ProcessStateChangedCallback _processStateChangedCallback;

        public event EventHandler<ProcessStateChangedEventArgs> ProcessStateChanged;

        public ProcessMonitorService()
        {
            _processStateChangedCallback = OnProcessStateChanged;
            _processMonitorController = new ProcessMonitorController();
            var state = _processMonitorController.InitModule(_nativeDllCrashedCallback);
            if (GetOperateState(state) != OperateResult.Success)
            {
                throw new ArgumentException("Init process monitor module failed.");
            }
            state = _processMonitorController.Start(_processStateChangedCallback);
            if (GetOperateState(state) != OperateResult.Success)
            {
                throw new ArgumentException("Start process monitor failed.");
            }
        }

        public override void FreeModule()
        {
            _processMonitorController.Stop();
        }

        private void OnProcessStateChanged(int pid, string path, int startup)
        {
            // Copied to a local so a handler removed after the check is not invoked as null;
            // startup is passed through unchanged.
            var handler = ProcessStateChanged;
            if (handler != null)
            {
                handler(this, new ProcessStateChangedEventArgs(new MonitorProcess
                {
                    Pid = pid.ToString(),
                    Path = path,
                    Startup = startup
                }));
            }
        }
    }
}
