/*
 * Static state shared by all GameScannerClient instances (reconnect timeout, logger, service
 * status flags and heartbeat timer), plus the handler that reconnects the pipe when the service
 * restarts.
 */
using System;
using System.Security.Principal;
using System.Reflection;

using log4net;

namespace Ixtelin.GameScannerClient
{
    partial class GameScannerClient
    {
        #region EVENTHANDLER_DELEGATES
        private static int ReconnectTimeout = 5000;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static and volatile because the timer thread writes these while any client reads them.
        /// </summary>
        private static volatile bool GSSIsUp = false;
        private static volatile System.ServiceProcess.ServiceControllerStatus prevGSSStatus = System.ServiceProcess.ServiceControllerStatus.Stopped;
        private static System.Timers.Timer HeartBeatTimer = null;

        #endregion

        /// <summary>
        /// Runs on the timer thread, so a failed reconnect is logged instead of thrown.
        /// </summary>
        private void gsService_RGSSC_GSSStarted(object sender, EventArgs e)
        {
            LogMessage("gsService_RGSSC_GSSStarted", "call EnsureConnected");

            try
            {
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");
            }
            catch (Exception ex)
            {
                LogMessage("gsService_RGSSC_GSSStarted", string.Format("Failed in EnsureConnected: {0}", ex.Message));
            }
        }
    }
}
