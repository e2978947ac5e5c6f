/*
 * Wraps a pipe connection to the game scanner service in a client object. Each public request
 * method makes sure the pipe is connected, builds a one-shot handler on the shared m_socket, runs
 * it, and turns any exception into an error code or sentinel value. Packets pushed by the service
 * arrive in OnReceive, which splits off the header, and HandleEvent deserializes the body and
 * raises the matching .NET event with the payload as sender. Apart from the pipe, a one-second
 * timer reads the Windows service state and raises heartbeat, started and stopped events, and a
 * started event triggers a reconnect. Construction sets up logging, connects (restarting the
 * service once if needed), starts the timer and optionally registers a user ID, and every later
 * call relies on that having run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;   // XML Serialization
using System.ServiceProcess;
using Ixtelin.ServiceClientBase;
using Ixtelin.ServiceCommon;
using log4net;
using log4net.Config;

using Ixtelin.GameScannerCommon;
using static Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameScannerClient
{
    public partial class GameScannerClient : IxtelinClientBase
    {
        #region PRIVATE MEMBERS
        /// <summary>
        /// Period of the status poll in milliseconds. With 1000, the started and stopped events can
        /// trail a real service state change by up to about one second.
        /// </summary>
        private const int HeartBeatDelay = 1000; //Set to the number of milliseconds to wait in-between checks for GSS responsiveness
        /// <summary>
        /// App identity chosen at construction; in this file it is only used when the user ID is
        /// registered during initialization.
        /// </summary>
        AppName clientAppName;
        /// <summary>
        /// Stays null unless a user ID was passed in; a non-null value is sent to the service as
        /// the last step of initialization.
        /// </summary>
        string currentUserID = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Uses the default app name and no user ID. All three constructors funnel into
        /// GameScannerClient_Init, so they differ only in those two values.
        /// </summary>
        public GameScannerClient()
            : base(RzServiceType.RZ_SERVICE_TYPE_GAME, PipeName)
        {
            GameScannerClient_Init(AppName.Custom, null);
        }

        /// <summary>
        /// Same startup as the default constructor, with a caller-chosen app name and no user ID.
        /// </summary>
        public GameScannerClient(AppName appName)
            : base(RzServiceType.RZ_SERVICE_TYPE_GAME, PipeName)
        {
            GameScannerClient_Init(appName, null);
        }

        /// <summary>
        /// Same startup, and also registers userID with the service once the connection attempt is
        /// over.
        /// </summary>
        public GameScannerClient(AppName appName, string userID)
            : base(RzServiceType.RZ_SERVICE_TYPE_GAME, PipeName)
        {
            GameScannerClient_Init(appName, userID);
        }

        /// <summary>
        /// The order of steps matters. Logging is configured first so later messages reach the
        /// configured appenders. The started handler is attached before the timer exists, so no
        /// transition can fire unseen. The connection result is known before prevGSSStatus is
        /// seeded, and the user ID goes out last, after the pipe has had its chance to come up.
        /// </summary>
        private void GameScannerClient_Init(AppName appName, string userID)
        {
            //Initialize log4net targetting common app data
            var ApplicationDataFolderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Set before any log4net configuration is loaded, so a file path or layout in the
            // config can refer to this property and put logs under the common application data
            // folder.
            log4net.GlobalContext.Properties["LogPath"] = ApplicationDataFolderPath;

            clientAppName = appName;
            currentUserID = userID;
            // The config file is looked up in the folder of the current process's main executable,
            // which is the host application, not necessarily the folder of this library.
            string exeLocation = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string dllLocation = new FileInfo(exeLocation).DirectoryName;
            string log4netConfigName = Path.Combine(dllLocation, "config.log4net");
            
            // When the file is absent, this step configures nothing and log output depends on
            // whatever log4net setup already exists; LogMessage still writes to the console.
            if (File.Exists(log4netConfigName))
            {
                var logCfgFileInfo = new System.IO.FileInfo(log4netConfigName);
                // ConfigureAndWatch also reloads the settings whenever the file changes while the
                // process runs, so logging can be retuned without a restart.
                XmlConfigurator.ConfigureAndWatch(logCfgFileInfo);
            }

            // Links the heartbeat's edge detection to reconnection: each time the service comes
            // back to Running, the pipe is re-established.
            RGSSC_GSSStarted += new EventHandler(gsService_RGSSC_GSSStarted);
            
            LogMessage("IxtelinGameScannerServiceClient", "Init GS Client");

            // The sequence is one connection attempt, then a service restart and exactly one more
            // attempt. Either way the client carries on, with GSSIsUp recording the outcome; later
            // request methods try again through EnsureConnected.
            if (!Connect(ReconnectTimeout))
            {
                RestartService("Ixtelin Game Scanner Service");

                bool isConnected = Connect(ReconnectTimeout);

                if (!isConnected)
                {
                    LogMessage("IxtelinGameScannerServiceClient", "Could not connect to Game Scanner Service", 0);
                    // GSSIsUp false here only reflects the failed pipe attempt. The first
                    // heartbeat tick replaces it with the actual service state.
                    GSSIsUp = false;
                }
                else
                {
                    GSSIsUp = true;
                }
            }
            else
            {
                GSSIsUp = true;
            }

            //If GSS is up at some point, make sure we let the client know of as soon as they connect to the service
            //Must do this because the heartbeat will be checked only after the ReconnectTimeout (attempted prior to Heartbeat check start)
            if (GSSIsUp && RGSSC_HeartBeat != null)
            {
                // The sender is null here, whereas timer ticks pass the service status, so a
                // subscriber must handle both.
                RGSSC_HeartBeat(null, EventArgs.Empty);
            }

            //Always initialize prevGSSStatus to the current GSSStatus
            prevGSSStatus = (GSSIsUp ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped);

            // prevGSSStatus has just been seeded from the connection result, which is what the
            // timer compares against on its first tick.
            LogMessage("GameScannerClient", string.Format("GSS is up: {0}", GSSIsUp.ToString()));

            // HeartBeatTimer is static, so only the first client built in the process creates it,
            // and its Elapsed handler stays bound to that instance. Later clients share the static
            // GSSIsUp and prevGSSStatus it keeps up to date. The timer starts only after seeding,
            // so after a successful connect the first tick sees Running after Running and raises
            // no started event.
            if (HeartBeatTimer == null)
            {
                HeartBeatTimer = new System.Timers.Timer(HeartBeatDelay);
                // AutoReset true makes the timer fire every HeartBeatDelay milliseconds instead of
                // once.
                HeartBeatTimer.AutoReset = true;
                HeartBeatTimer.Enabled = true;
                // Elapsed runs on a thread-pool thread, so all heartbeat, started and stopped
                // events are raised off the caller's thread, and UI subscribers must marshal back
                // themselves.
                HeartBeatTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.HeartBeatTimer_Elapsed);
                HeartBeatTimer.Start();

                if (HeartBeatTimer != null)
                {
                    LogMessage("GameScannerClient", string.Format("Heartbeat is up: {0}", HeartBeatTimer.Interval.ToString()));
                }
            }

            //If a userID was provided at the constructor, set it in the config so it will be used by the service
            if (currentUserID != null)
            {
                // Sent after the connection attempt so the request can travel over the pipe if it
                // came up. The returned error code is not checked here.
                RzGSC_ConfigSetUniqueUserID(clientAppName, currentUserID);
            }
        }
        #endregion

        /// <summary>
        /// Runs once per tick. It reads the service state through the service controller, not over
        /// the pipe, so it works whether or not the pipe is connected. It then updates GSSIsUp,
        /// raises the heartbeat, and raises started or stopped only on a change relative to the
        /// previous tick.
        /// </summary>
        private void HeartBeatTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Defaults to Stopped so that any failure to read the state, such as the service not
            // being installed, counts as down.
            ServiceControllerStatus GSSStatus = ServiceControllerStatus.Stopped;

            try
            {
                // A new controller is created each tick, so Status is read fresh; a reused
                // controller would keep returning its cached status unless Refresh were called.
                ServiceController myService = new ServiceController("Ixtelin Game Scanner");
                GSSStatus = myService.Status;
            }
            catch (Exception ex)
            {
                GSSStatus = ServiceControllerStatus.Stopped;
                LogMessage("HeartBeatTimer_Elapsed", string.Format("Failed to open service Ixtelin Game Scanner: {0}", ex.Message));
            }

            try
            {
                // Only Running counts as up. StartPending, StopPending, Paused and the other
                // states all set GSSIsUp to false.
                if (GSSStatus == ServiceControllerStatus.Running)
                {
                    GSSIsUp = true;
                }
                else
                {
                    GSSIsUp = false;
                }

                //This will be true every heartbeat, if the GSS is up
                if (RGSSC_HeartBeat != null)
                {
                    // Raised on every tick with the current ServiceControllerStatus boxed as the
                    // sender, so subscribers can tell, for example, StartPending from Stopped.
                    RGSSC_HeartBeat(GSSStatus, EventArgs.Empty);
                }

                //Is running, was not running previously = GSS RESTARTED EVENT
                if (GSSStatus == ServiceControllerStatus.Running && prevGSSStatus != ServiceControllerStatus.Running)
                {
                    LogMessage("HeartBeatTimer_Elapsed", string.Format("GSS Status is : {0}, it was not running, send GSS start event", GSSStatus));
                    if (RGSSC_GSSStarted != null)
                    {
                        // One subscriber is gsService_RGSSC_GSSStarted, attached at construction,
                        // which re-establishes the pipe.
                        RGSSC_GSSStarted(null, EventArgs.Empty);
                    }
                }

                //Is not running, was running previously = GSS STOP EVENT
                if (GSSStatus != ServiceControllerStatus.Running && prevGSSStatus == ServiceControllerStatus.Running)
                {
                    LogMessage("HeartBeatTimer_Elapsed", string.Format("GSS Status: {0}. it was running. Send GSS stop event", GSSStatus));
                    if (RGSSC_GSSStopped != null)
                    {
                        RGSSC_GSSStopped(null, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from any subscriber is logged and swallowed so the timer keeps
                // firing. As with any multicast delegate, subscribers after the throwing one are
                // not called on that tick.
                LogMessage("HeartBeatTimer_Elapsed", string.Format("Failed in events handlers: {0}", ex.Message));
            }

            //Always reset our record of the GSS status at the end of the heartbeat
            prevGSSStatus = GSSStatus;
        }

        #region EVENTHANDLERS
        // Scan finish notification
        public event EventHandler RGSSC_ScanFinishNotification;
        // Game found notification
        public event EventHandler RGSSC_GameFoundNotification;
        // Local game list updated notification
        public event EventHandler RGSSC_LocalGameListUpdatedNotification;
        // Local game list xml updated notification
        public event EventHandler RGSSC_LocalGameListXMLUpdatedNotification;
        // User game list xml updated notification
        public event EventHandler RGSSC_UserGameListXMLUpdatedNotification;
        // Master game list xml updated notification
        public event EventHandler RGSSC_MasterGameListXMLUpdatedNotification;
        // File download complete notification
        public event EventHandler RGSSC_FileDownloadCompleteNotification;
        // Update checking complete notification
        public event EventHandler RGSSC_UpdateCheckingCompleteNotification;
        // Settings list update event
        public static event EventHandler RGSSC_SettingsListUpdateNotification;

        // Game started event
        public delegate void GameStatusDelegate(GameSignature gameSignature);
        /// <summary>
        /// Raised with the deserialized GameSignature as the only argument. The value can be null
        /// when the payload does not deserialize to a GameSignature.
        /// </summary>
        public event GameStatusDelegate GameStarted;
        public event GameStatusDelegate GameStopped;
        /// <summary>
        /// Carries the same GameSignature payload as GameStarted/GameStopped, but is raised from
        /// its own command IDs.
        /// </summary>
        public event GameStatusDelegate LoLStarted;
        public event GameStatusDelegate LoLStopped;

        /// <summary>
        /// Same pattern as GameStatusDelegate, with a GameSignatureWithPid payload.
        /// </summary>
        public delegate void GameStatusExDelegate(GameSignatureWithPid gameSignature);
        public event GameStatusExDelegate GameStartedWithPid;
        public event GameStatusExDelegate GameStoppedWithPid;

        /// <summary>
        /// Raised from the heartbeat's edge detection, not from pipe traffic, and always with a
        /// null sender.
        /// </summary>
        public event EventHandler RGSSC_GSSStarted;
        public event EventHandler RGSSC_GSSStopped;
        /// <summary>
        /// Raised on every timer tick with the boxed ServiceControllerStatus as sender, and with a
        /// null sender from the constructor when the pipe connected.
        /// </summary>
        public event EventHandler RGSSC_HeartBeat;
        #endregion

        #region Basic Calls
        public GameScannerErrorCode RzGSC_Config(string mglPath)
        {
            LogMessage("RzGSC_Config", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            // Same pattern in every request method below. EnsureConnected is called with
            // ReconnectTimeout, and a fresh handler is built on m_socket. Any exception, including
            // a failed connection, becomes GSC_IPC_SERVICE_NOT_AVAILABLE. GS_UNKNOWN is
            // only the starting value and is replaced by the handler's result on success.
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_ConfigHandler handler = new RZGSC_ConfigHandler(m_socket);
                retCode = handler.Execute(mglPath);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// The constructor calls this automatically when it gets a user ID. appName and id are
        /// passed to the handler unchanged.
        /// </summary>
        public GameScannerErrorCode RzGSC_ConfigSetUniqueUserID(AppName appName, string id)
        {
            LogMessage("RzGSC_ConfigSetUniqueUserID", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_ConfigSetUniqueUserHandler handler = new RZGSC_ConfigSetUniqueUserHandler(m_socket);
                retCode = handler.Execute(appName, id);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Only an error code comes back from the request; scan results are delivered through the
        /// pushed events handled in HandleEvent.
        /// </summary>
        public GameScannerErrorCode RzGSC_StartScan()
        {
            LogMessage("RzGSC_StartScan", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_StartScanHandler handler = new RZGSC_StartScanHandler(m_socket);
                retCode = handler.Execute();
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Same request shape as RzGSC_StartScan with its own handler; only the error code comes
        /// back.
        /// </summary>
        public GameScannerErrorCode RzGSC_StartExtScan()
        {
            LogMessage("RzGSC_StartExtScan", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_StartExtScanHandler handler = new RZGSC_StartExtScanHandler(m_socket);
                retCode = handler.Execute();
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Same shape as the scan starters; the result reports whether the request went through, as
        /// an error code.
        /// </summary>
        public GameScannerErrorCode RzGSC_StopScan()
        {
            LogMessage("RzGSC_StopScan", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_StopScanHandler handler = new RZGSC_StopScanHandler(m_socket);
                retCode = handler.Execute();
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Any failure, including no connection, yields String.Empty.
        /// RzGSC_GetMasterGameListVersion below yields null instead, so callers of the two need
        /// different checks.
        /// </summary>
        public string RzGSC_GetMasterGameListExtVersion()
        {
            LogMessage("RzGSC_GetMasterGameListExtVersion", "...");
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GetMasterGameListExtVersionHandler handler = new RZGSC_GetMasterGameListExtVersionHandler(m_socket);
                return handler.Execute();
            }
            catch (Exception ex)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Starts from String.Empty but returns null on any exception. Null therefore means
        /// failure, while an empty string can only come from the handler.
        /// </summary>
        public string RzGSC_GetMasterGameListVersion()
        {
            LogMessage("RzGSC_GetMasterGameListVersion", "...");
            string version = String.Empty;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GetMasterGameListVersionHandler handler = new RZGSC_GetMasterGameListVersionHandler(m_socket);
                version = handler.Execute();
            }
            catch (Exception ex)
            {
                version = null;
            }
            return version;
        }

        public List<GameSignature> RzGSC_GetLocalGameList()
        {
            LogMessage("RzGSC_GetLocalGameList", "...");
            // The empty list is always replaced: by the handler's list on success or by null on
            // failure. Callers must treat null, not an empty list, as failure.
            List<GameSignature> signatures = new List<GameSignature>();
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GetLocalGameListHandler handler = new RZGSC_GetLocalGameListHandler(m_socket);
                signatures = handler.Execute();
            }
            catch (Exception ex)
            {
                signatures = null;
            }
            return signatures;
        }

        /// <summary>
        /// oldPath and deleteAfterMerge are passed to the handler as given, with no checks on this
        /// side; only the error code comes back.
        /// </summary>
        public GameScannerErrorCode RzGSC_UtilMergeUGL(string oldPath, bool deleteAfterMerge)
        {
            LogMessage("RzGSC_MergeUGL", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_UtilMergeUGLHandler handler = new RZGSC_UtilMergeUGLHandler(m_socket);
                retCode = handler.Execute(oldPath, deleteAfterMerge);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Same shape as RzGSC_UtilMergeUGL with its own handler and the same pass-through
        /// arguments.
        /// </summary>
        public GameScannerErrorCode RzGSC_UtilMergeGSL(string oldPath, bool deleteAfterMerge)
        {
            LogMessage("RzGSC_MergeGSL", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_UtilMergeGSLHandler handler = new RZGSC_UtilMergeGSLHandler(m_socket);
                retCode = handler.Execute(oldPath, deleteAfterMerge);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// As with the local list, null signals failure and an empty list is a real answer.
        /// </summary>
        public List<GameSignature> RzGSC_GetUserGameList()
        {
            LogMessage("RzGSC_GetUserGameList", "...");
            List<GameSignature> signatures = new List<GameSignature>();
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GetUserGameListHandler handler = new RZGSC_GetUserGameListHandler(m_socket);
                signatures = handler.Execute();
            }
            catch (Exception ex)
            {
                signatures = null;
            }
            return signatures;
        }

        /// <summary>
        /// The whole signature is handed to the handler; no field is checked or filled in here.
        /// </summary>
        public GameScannerErrorCode RzGSC_AddGame2UserGameList(GameSignature signature)
        {
            LogMessage("RzGSC_AddGame2UserGameList", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_AddGame2UserGameListHandler handler = new RZGSC_AddGame2UserGameListHandler(m_socket);
                retCode = handler.Execute(signature);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// exePath is passed through as given; failures come back as error codes, never as
        /// exceptions.
        /// </summary>
        public GameScannerErrorCode RzGSC_AddDetectedGame(string exePath)
        {
            LogMessage("RzGSC_AddDetectedGame", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_AddDetectedGameHandler handler = new RZGSC_AddDetectedGameHandler(m_socket);
                retCode = handler.Execute(exePath);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// The signature goes to the handler unchanged, so it must match what the service stores
        /// for the entry.
        /// </summary>
        public GameScannerErrorCode RzGSC_RemoveGameInLocalGamelist(GameSignature signature)
        {
            LogMessage("RzGSC_RemoveGameInLocalGameList", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_RemoveGameInLocalGameListHandler handler = new RZGSC_RemoveGameInLocalGameListHandler(m_socket);
                retCode = handler.Execute(signature);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Counterpart of the local list removal for the user list, with the same pass-through and
        /// error mapping.
        /// </summary>
        public GameScannerErrorCode RzGSC_RemoveGameInUserGameList(GameSignature signature)
        {
            LogMessage("RzGSC_RemoveGameInUserGameList", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_RemoveGameInUserGameListHandler handler = new RZGSC_RemoveGameInUserGameListHandler(m_socket);
                retCode = handler.Execute(signature);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Takes no arguments; a connection failure still comes back as
        /// GSC_IPC_SERVICE_NOT_AVAILABLE.
        /// </summary>
        public GameScannerErrorCode RzGSC_ClearUserGameList()
        {
            LogMessage("RzGSC_ClearUserGameList", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_ClearUserGameListHandler handler = new RZGSC_ClearUserGameListHandler(m_socket);
                retCode = handler.Execute();
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Gets the full path filename for XML file of the specified game list type
        /// </summary>
        /// <param name="type">XML file type (Local = Local Game List, Master = Master Game List, User = User Game List)</param>
        /// <param name="fullPath">Option to retrieve full path (TRUE) or file name only (FALSE)</param>
        /// <returns>Path/Filename of XML file</returns>
        public string GetXmlFilename(GameListType type, bool fullPath)
        {
            LogMessage("GetXmlFilename", "...");
            try
            {
                // Returns null on failure. RzGSC_UtilGetXMLFilename takes the same arguments
                // through a different handler and returns String.Empty on failure instead.
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GetXmlFilenameHandler handler = new RZGSC_GetXmlFilenameHandler(m_socket);
                return handler.Execute(type, fullPath);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern as RzGSC_ClearUserGameList, with its own handler.
        /// </summary>
        public Ixtelin.GameScannerCommon.Common.GameScannerErrorCode RzGSC_ClearLocalGameList()
        {
            LogMessage("RzGSC_ClearLocalGameList", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_ClearLocalGameListHandler handler = new RZGSC_ClearLocalGameListHandler(m_socket);
                retCode = handler.Execute();
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Takes no arguments; the error code is the only result.
        /// </summary>
        public GameScannerErrorCode RzGSC_DisableUpdate()
        {
            LogMessage("RzGSC_DisableUpdate", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_DisableUpdateHandler handler = new RZGSC_DisableUpdateHandler(m_socket);
                retCode = handler.Execute();
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// updateFrequency is passed through without a range check on this side, so zero or
        /// negative values reach the handler as given.
        /// </summary>
        public GameScannerErrorCode RzGSC_EnableUpdate(int updateFrequency)
        {
            LogMessage("RzGSC_EnableUpdate", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_EnableUpdateHandler handler = new RZGSC_EnableUpdateHandler(m_socket);
                retCode = handler.Execute(updateFrequency);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }
        #endregion

        #region Game parameters
        /// <summary>
        /// Returns null on any failure, never the String.Empty starting value, so null is the
        /// failure check.
        /// </summary>
        public string RzGSC_GET_Alias(GameInfo gameInfo)
        {
            LogMessage("RzGSC_GET_Alias", "...");
            string retString = String.Empty;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_AliasHandler handler = new RZGSC_GET_AliasHandler(m_socket);
                retString = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retString = null;
            }
            return retString;
        }

        /// <summary>
        /// RzGSC_ATTRIBUTE_STATE_ERROR is both the starting value and the failure value, so a
        /// caller cannot tell a dropped connection from an error reported through the handler.
        /// </summary>
        public GameAttributeState RzGSC_GET_FavoriteState(GameInfo gameInfo)
        {
            LogMessage("RzGSC_GET_FavoriteState", "...");
            GameAttributeState retState = GameAttributeState.RzGSC_ATTRIBUTE_STATE_ERROR;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_FavoriteStateHandler handler = new RZGSC_GET_FavoriteStateHandler(m_socket);
                retState = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retState = GameAttributeState.RzGSC_ATTRIBUTE_STATE_ERROR;
            }
            return retState;
        }

        /// <summary>
        /// Unlike the attribute getters, failure gives null, not an empty GameExtendedInfo; the
        /// preallocated object is discarded either way.
        /// </summary>
        public GameExtendedInfo RzGSC_GET_GetGameExtInfo (Guid guid, string gameID)
        {
            LogMessage("RzGSC_GET_GetGameExtInfo", "...");
            GameExtendedInfo gameExtendedInfo = new GameExtendedInfo();
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_GetGameExtInfoHandler handler = new RZGSC_GET_GetGameExtInfoHandler(m_socket);
                gameExtendedInfo = handler.Execute(guid, gameID);
            }
            catch (Exception ex)
            {
                gameExtendedInfo = null;
            }
            return gameExtendedInfo;
        }

        /// <summary>
        /// Same error convention as RzGSC_GET_FavoriteState: RzGSC_ATTRIBUTE_STATE_ERROR on any
        /// failure.
        /// </summary>
        public GameAttributeState RzGSC_GET_HiddenState(GameInfo gameInfo)
        {
            LogMessage("RzGSC_GET_HiddenState", "...");
            GameAttributeState retState = GameAttributeState.RzGSC_ATTRIBUTE_STATE_ERROR;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_HiddenStateHandler handler = new RZGSC_GET_HiddenStateHandler(m_socket);
                retState = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retState = GameAttributeState.RzGSC_ATTRIBUTE_STATE_ERROR;
            }
            return retState;
        }

        /// <summary>
        /// Same convention again: any exception maps to RzGSC_ATTRIBUTE_STATE_ERROR.
        /// </summary>
        public GameAttributeState RzGSC_GET_HWBoostState(GameInfo gameInfo)
        {
            LogMessage("RzGSC_GET_HWBoostState", "...");
            GameAttributeState retState = GameAttributeState.RzGSC_ATTRIBUTE_STATE_ERROR;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_HWBoostStateHandler handler = new RZGSC_GET_HWBoostStateHandler(m_socket);
                retState = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retState = GameAttributeState.RzGSC_ATTRIBUTE_STATE_ERROR;
            }
            return retState;
        }

        /// <summary>
        /// DateTime.MinValue is both the starting and the failure value, so callers should treat it
        /// as "no answer".
        /// </summary>
        public DateTime RzGSC_GET_InteractTime(GameInfo gameInfo)
        {
            LogMessage("RzGSC_GET_InteractTime", "...");
            DateTime retDateTime = DateTime.MinValue;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_InteractTimeHandler handler = new RZGSC_GET_InteractTimeHandler(m_socket);
                retDateTime = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retDateTime = DateTime.MinValue;
            }
            return retDateTime;
        }

        /// <summary>
        /// Failure gives null; the preallocated GameLastPlayedInfo is only returned if nothing
        /// replaces it, which the code never allows.
        /// </summary>
        public GameLastPlayedInfo RzGSC_GET_LastPlayedGame()
        {
            LogMessage("RzGSC_GET_LastPlayedGame", "...");
            GameLastPlayedInfo retGameInfo = new GameLastPlayedInfo();
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_LastPlayedGameHandler handler = new RZGSC_GET_LastPlayedGameHandler(m_socket);
                retGameInfo = handler.Execute();
            }
            catch (Exception ex)
            {
                retGameInfo = null;
            }
            return retGameInfo;
        }

        /// <summary>
        /// Same error convention as the other attribute getters.
        /// </summary>
        public GameAttributeState RzGSC_GET_OverlayState(GameInfo gameInfo)
        {
            LogMessage("RzGSC_GET_OverlayState", "...");
            GameAttributeState retState = GameAttributeState.RzGSC_ATTRIBUTE_STATE_ERROR;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_OverlayStateHandler handler = new RZGSC_GET_OverlayStateHandler(m_socket);
                retState = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retState = GameAttributeState.RzGSC_ATTRIBUTE_STATE_ERROR;
            }
            return retState;
        }

        /// <summary>
        /// Int32.MinValue is the failure sentinel. It is distinct from a result of 0 minutes, so
        /// check for it explicitly rather than for a non-positive value.
        /// </summary>
        public int RzGSC_GET_TotalPlayedTime(GameInfo gameInfo)
        {
            LogMessage("RzGSC_GET_TotalPlayedTime", "...");
            int retMinutes = Int32.MinValue;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_UserTotalPlayedTimeHandler handler = new RZGSC_GET_UserTotalPlayedTimeHandler(m_socket);
                retMinutes = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retMinutes = Int32.MinValue;
            }
            return retMinutes;
        }

        /// <summary>
        /// Same DateTime.MinValue failure convention as RzGSC_GET_InteractTime.
        /// </summary>
        public DateTime RzGSC_GET_UserLastInteractTime(GameInfo gameInfo)
        {
            LogMessage("RzGSC_GET_UserLastInteractTime", "...");
            DateTime retDateTime = DateTime.MinValue;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_UserLastInteractTimeHandler handler = new RZGSC_GET_UserLastInteractTimeHandler(m_socket);
                retDateTime = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retDateTime = DateTime.MinValue;
            }
            return retDateTime;
        }

        /// <summary>
        /// Null on failure. RzGSC_LaunchGame treats null and an empty result alike and then falls
        /// back to the signature's own parameters.
        /// </summary>
        public string RzGSC_GET_UserLaunchParameters(GameInfo gameInfo)
        {
            LogMessage("RzGSC_GET_UserLaunchParameters", "...");
            string retString = String.Empty;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_UserLaunchParametersHandler handler = new RZGSC_GET_UserLaunchParametersHandler(m_socket);
                retString = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retString = null;
            }
            return retString;
        }

        /// <summary>
        /// Null on failure, like the other string getters in this region.
        /// </summary>
        public string RzGSC_GET_WorkingDirectory(GameInfo gameInfo)
        {
            LogMessage("RzGSC_GET_WorkingDirectory", "...");
            string retString = String.Empty;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GET_WorkingDirectoryHandler handler = new RZGSC_GET_WorkingDirectoryHandler(m_socket);
                retString = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retString = null;
            }
            return retString;
        }

        /// <summary>
        /// Both overloads share one handler type and pick the lookup key by argument type. Failure
        /// gives null, which RzGSC_LaunchGame takes to mean the game cannot be launched.
        /// </summary>
        public GameSignature RzGSC_GetGameSignature(Guid entryGuid)
        {
            LogMessage("RzGSC_GetGameSignature", "...");
            GameSignature gs;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GetGameSignatureHandler handler = new RZGSC_GetGameSignatureHandler(m_socket);
                gs = handler.Execute(entryGuid);
            }
            catch (Exception ex)
            {
                gs = null;
            }
            return gs;
        }

        /// <summary>
        /// Looks the signature up by gameID instead of by Guid; null on failure.
        /// </summary>
        public GameSignature RzGSC_GetGameSignature(string gameID)
        {
            LogMessage("RzGSC_GetGameSignature", "...");
            GameSignature gs;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_GetGameSignatureHandler handler = new RZGSC_GetGameSignatureHandler(m_socket);
                gs = handler.Execute(gameID);
            }
            catch (Exception ex)
            {
                gs = null;
            }
            return gs;
        }

        /// <summary>
        /// fileName is passed through unchanged; null signals failure, as with the other list
        /// getters.
        /// </summary>
        public List<GameSignature> RzGSC_LoadLocalGameList(string fileName)
        {
            LogMessage("RzGSC_LoadLocalGameList", "...");
            List<GameSignature> gs;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_LoadLocalGameListHandler handler = new RZGSC_LoadLocalGameListHandler(m_socket);
                gs = handler.Execute(fileName);
            }
            catch (Exception ex)
            {
                gs = null;
            }
            return gs;
        }

        /// <summary>
        /// fileName is passed through unchanged; only an error code comes back.
        /// </summary>
        public GameScannerErrorCode RzGSC_SaveLocalGameList(string fileName)
        {
            LogMessage("RzGSC_SaveLocalGameList", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SaveLocalGameListHandler handler = new RZGSC_SaveLocalGameListHandler(m_socket);
                retCode = handler.Execute(fileName);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// The alias string is sent as given, including null or empty values.
        /// </summary>
        public GameScannerErrorCode RzGSC_SET_Alias(GameInfo gameInfo, string alias)
        {
            LogMessage("RzGSC_SET_Alias", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SET_AliasHandler handler = new RZGSC_SET_AliasHandler(m_socket);
                retCode = handler.Execute(gameInfo, alias);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// The boolean is sent as given; the error code reports whether the request succeeded.
        /// </summary>
        public GameScannerErrorCode RzGSC_SET_FavoriteState(GameInfo gameInfo, bool newState)
        {
            LogMessage("RzGSC_SET_FavoriteState", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SET_FavoriteStateHandler handler = new RZGSC_SET_FavoriteStateHandler(m_socket);
                retCode = handler.Execute(gameInfo, newState);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }
        
        public GameScannerErrorCode RzGSC_SET_HiddenState(GameInfo gameInfo, bool newState)
        {
            LogMessage("RzGSC_SET_HiddenState", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SET_HiddenStateHandler handler = new RZGSC_SET_HiddenStateHandler(m_socket);
                retCode = handler.Execute(gameInfo, newState);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        public GameScannerErrorCode RzGSC_SET_HWBoostState(GameInfo gameInfo, bool newState)
        {
            LogMessage("RzGSC_SET_HWBoostState", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SET_HWBoostStateHandler handler = new RZGSC_SET_HWBoostStateHandler(m_socket);
                retCode = handler.Execute(gameInfo, newState);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// dateTime is sent as given, with no conversion of its Kind on this side.
        /// </summary>
        public GameScannerErrorCode RzGSC_SET_InteractTime(GameInfo gameInfo, DateTime dateTime)
        {
            LogMessage("RzGSC_SET_InteractTime", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SET_InteractTimeHandler handler = new RZGSC_SET_InteractTimeHandler(m_socket);
                retCode = handler.Execute(gameInfo, dateTime);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Same pass-through as RzGSC_SET_InteractTime, through its own handler.
        /// </summary>
        public GameScannerErrorCode RzGSC_SET_LastPlayedGame(GameInfo gameInfo, DateTime dateTime)
        {
            LogMessage("RzGSC_SET_LastPlayedGame", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SET_LastPlayedGameHandler handler = new RZGSC_SET_LastPlayedGameHandler(m_socket);
                retCode = handler.Execute(gameInfo, dateTime);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        public GameScannerErrorCode RzGSC_SET_OverlayState(GameInfo gameInfo, bool newState)
        {
            LogMessage("RzGSC_SET_OverlayState", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SET_OverlayStateHandler handler = new RZGSC_SET_OverlayStateHandler(m_socket);
                retCode = handler.Execute(gameInfo, newState);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        public GameScannerErrorCode RzGSC_SET_UserLastInteractTime(GameInfo gameInfo, DateTime dateTime)
        {
            LogMessage("RzGSC_SET_UserLastInteractTime", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SET_UserLastInteractTimeHandler handler = new RZGSC_SET_UserLastInteractTimeHandler(m_socket);
                retCode = handler.Execute(gameInfo, dateTime);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        public GameScannerErrorCode RzGSC_SET_UserLaunchParameters(GameInfo gameInfo, string newLaunchParams)
        {
            LogMessage("RzGSC_SET_UserLaunchParameters", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SET_UserLaunchParametersHandler handler = new RZGSC_SET_UserLaunchParametersHandler(m_socket);
                retCode = handler.Execute(gameInfo, newLaunchParams);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// minutes is not range-checked here, so negative values reach the handler unchanged.
        /// </summary>
        public GameScannerErrorCode RzGSC_SET_UserTotalPlayedTime(GameInfo gameInfo, int minutes)
        {
            LogMessage("RzGSC_SET_UserTotalPlayedTime", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SET_UserTotalPlayedTimeHandler handler = new RZGSC_SET_UserTotalPlayedTimeHandler(m_socket);
                retCode = handler.Execute(gameInfo, minutes);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        public GameScannerErrorCode RzGSC_SET_WorkingDirectory(GameInfo gameInfo, string workingDirectory)
        {
            LogMessage("RzGSC_SET_WorkingDirectory", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SET_WorkingDirectoryHandler handler = new RZGSC_SET_WorkingDirectoryHandler(m_socket);
                retCode = handler.Execute(gameInfo, workingDirectory);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Takes no game argument; a failed connection still maps to
        /// GSC_IPC_SERVICE_NOT_AVAILABLE.
        /// </summary>
        public GameScannerErrorCode RzGSC_SETTINGS_ClearGameSettings()
        {
            LogMessage("RzGSC_SETTINGS_ClearGameSettings", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SETTINGS_ClearGameSettingsHandler handler = new RZGSC_SETTINGS_ClearGameSettingsHandler(m_socket);
                retCode = handler.Execute();
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Failure gives null rather than the preallocated empty GameSettings.
        /// </summary>
        public GameSettings RzGSC_SETTINGS_GetGameSettings(GameInfo gameInfo)
        {
            LogMessage("RzGSC_SETTINGS_GetGameSettings", "...");
            GameSettings retGs = new GameSettings();
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SETTINGS_GetGameSettingsHandler handler = new RZGSC_SETTINGS_GetGameSettingsHandler(m_socket);
                retGs = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retGs = null;
            }
            return retGs;
        }

        public GameScannerErrorCode RzGSC_SETTINGS_RemoveGameSettings(GameInfo gameInfo)
        {
            LogMessage("RzGSC_SETTINGS_RemoveGameSettings", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_SETTINGS_RemoveGameSettingsHandler handler = new RZGSC_SETTINGS_RemoveGameSettingsHandler(m_socket);
                retCode = handler.Execute(gameInfo);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// Sends alias, launch parameters and overlay state in one request instead of three
        /// separate SET calls, so one error code covers all three.
        /// </summary>
        public GameScannerErrorCode RzGSC_UPDATE_GameParameters(GameInfo gameInfo, string newAlias, string newLaunchParams, bool newOverlayState)
        {
            LogMessage("RzGSC_UPDATE_GameParameters", "...");
            GameScannerErrorCode retCode = GameScannerErrorCode.GS_UNKNOWN;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_UPDATE_GameParametersHandler handler = new RZGSC_UPDATE_GameParametersHandler(m_socket);
                retCode = handler.Execute(gameInfo, newAlias, newLaunchParams, newOverlayState);
            }
            catch (Exception ex)
            {
                retCode = GameScannerErrorCode.GSC_IPC_SERVICE_NOT_AVAILABLE;
            }
            return retCode;
        }

        /// <summary>
        /// The expansion is done by the handler, not by Environment.ExpandEnvironmentVariables
        /// here; failure gives null.
        /// </summary>
        public string RzGSC_UtilGetExpandedPath(string originalPath)
        {
            LogMessage("RzGSC_UtilGetExpandedPath", "...");
            string retString = String.Empty;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_UtilGetExpandedPathHandler handler = new RZGSC_UtilGetExpandedPathHandler(m_socket);
                retString = handler.Execute(originalPath);
            }
            catch (Exception ex)
            {
                retString = null;
            }
            return retString;
        }

        /// <summary>
        /// RzGSC_ATTRIBUTE_OPTION_ERROR is both the starting value and the failure value, like the
        /// attribute state getters.
        /// </summary>
        public GameAttributeOption RzGSC_UtilGetOverlaySupportOption(Guid entryGuid, string gameID)
        {
            LogMessage("RzGSC_UtilGetOverlaySupportOption", "...");
            GameAttributeOption retState = GameAttributeOption.RzGSC_ATTRIBUTE_OPTION_ERROR;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_UtilGetOverlaySupportOptionHandler handler = new RZGSC_UtilGetOverlaySupportOptionHandler(m_socket);
                retState = handler.Execute(entryGuid, gameID);
            }
            catch (Exception ex)
            {
                retState = GameAttributeOption.RzGSC_ATTRIBUTE_OPTION_ERROR;
            }
            return retState;
        }

        /// <summary>
        /// Failure gives null, while RzGSC_UtilGetServiceVersion below gives String.Empty; check
        /// each accordingly.
        /// </summary>
        public string RzGSC_UtilGetVersion()
        {
            LogMessage("RzGSC_UtilGetVersion", "...");
            string retString = String.Empty;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_UtilGetVersionHandler handler = new RZGSC_UtilGetVersionHandler(m_socket);
                retString = handler.Execute();
            }
            catch (Exception ex)
            {
                retString = null;
            }
            return retString;
        }

        /// <summary>
        /// Failure gives String.Empty, not null.
        /// </summary>
        public string RzGSC_UtilGetServiceVersion()
        {
            LogMessage("RzGSC_UtilGetServiceVersion", "...");
            string retString = String.Empty;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_UtilGetServiceVersionHandler handler = new RZGSC_UtilGetServiceVersionHandler(m_socket);
                retString = handler.Execute();
            }
            catch (Exception ex)
            {
                retString = String.Empty;
            }
            return retString;
        }

        /// <summary>
        /// Failure gives String.Empty, unlike GetXmlFilename, which gives null for the same
        /// arguments.
        /// </summary>
        public string RzGSC_UtilGetXMLFilename(GameListType glType, bool fullPath)
        {
            LogMessage("RzGSC_UtilGetXMLFilename", "...");
            string retString = String.Empty;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_UtilGetXMLFilenameHandler handler = new RZGSC_UtilGetXMLFilenameHandler(m_socket);
                retString = handler.Execute(glType, fullPath);
            }
            catch (Exception ex)
            {
                retString = String.Empty;
            }
            return retString;
        }

        /// <summary>
        /// Failure gives String.Empty.
        /// </summary>
        public string RzGSC_UtilGetXMLFolder(GameListType glType)
        {
            LogMessage("RzGSC_UtilGetXMLFolder", "...");
            string retString = String.Empty;
            try
            {
                //Must be connected!
                EnsureConnected(ReconnectTimeout, "Ixtelin Game Scanner Service");

                RZGSC_UtilGetXMLFolderHandler handler = new RZGSC_UtilGetXMLFolderHandler(m_socket);
                retString = handler.Execute(glType);
            }
            catch (Exception ex)
            {
                retString = String.Empty;
            }
            return retString;
        }

        /// <summary>
        /// Resolves the launch in three steps. First the signature is looked up by Guid, and null
        /// ends the call with false. Then the parameters are chosen: the user's custom ones win
        /// over the signature's, otherwise none. Finally the first usable target is launched, in
        /// the order helper exe, URL, game exe. For example, a signature with no helper, a
        /// LaunchUrl and a LaunchExe is opened through the URL, and the exe is never tried.
        /// </summary>
        public bool RzGSC_LaunchGame(Guid guid)
        {
            bool retValue = false;

            string launchParams = String.Empty;

            GameSignature gameSignature = this.RzGSC_GetGameSignature(guid);

            if (gameSignature == null)
            {
                LogMessage("RzGSC_LaunchGame", string.Format("Failed to launch {0}", guid));
                return retValue;
            }

            // Only these four fields are filled; they serve as the game's identity for the
            // launch-parameter lookup below.
            GameInfo gameInfo = new GameInfo();
            gameInfo.INFO_DisplayName   = gameSignature.DisplayName;
            gameInfo.INFO_EntryGUID     = gameSignature.EntryGUID;
            gameInfo.INFO_GameID        = gameSignature.GameID;
            gameInfo.INFO_LaunchExe     = gameSignature.LaunchExe;

            LogMessage("RzGSC_LaunchGame", string.Format("launch {0} : {1}", guid, gameSignature.DisplayName));

            // This getter returns null on failure. IsNullOrEmpty treats that the same as no custom
            // parameters, so a failed lookup falls back to the signature's parameters.
            string userCustomLaunchParams = this.RzGSC_GET_UserLaunchParameters(gameInfo);

            if (!string.IsNullOrEmpty(userCustomLaunchParams))
            {
                launchParams = userCustomLaunchParams;
            }
            else if (!string.IsNullOrEmpty(gameSignature.LaunchParams))
            {
                launchParams = gameSignature.LaunchParams;
            }


            // The helper and the exe are used only if the file exists on disk, so a stale path
            // falls through to the next option; the URL gets no existence check.
            if (!string.IsNullOrEmpty(gameSignature.LaunchHelper) && File.Exists(gameSignature.LaunchHelper))
            {
                LogMessage("RzGSC_LaunchGame", string.Format("launch (helper) {0} : {1}", gameSignature.LaunchHelper, launchParams));
                retValue = LaunchProcess(gameSignature.LaunchHelper, launchParams);
            }
            else if (!string.IsNullOrEmpty(gameSignature.LaunchUrl))
            {
                LogMessage("RzGSC_LaunchGame", string.Format("launch (url) {0} : {1}", gameSignature.LaunchUrl, launchParams));

                // Process.Start with a URL hands it to the shell's registered handler. retValue
                // becomes true once the start call returns, without waiting for the target; a
                // failed start is logged and stays false, as in LaunchProcess.
                try
                {
                    using (System.Diagnostics.Process.Start(gameSignature.LaunchUrl, launchParams))
                    {
                    }
                    retValue = true;
                }
                catch (Exception ex)
                {
                    LogMessage("RzGSC_LaunchGame", string.Format("Failed to launch {0} | Reason: {1}", gameSignature.LaunchUrl, ex.ToString()));
                }
            }
            else if (!string.IsNullOrEmpty(gameSignature.LaunchExe) && File.Exists(gameSignature.LaunchExe))
            {
                LogMessage("RzGSC_LaunchGame", string.Format("launch (exe) {0} : {1}", gameSignature.LaunchExe, launchParams));
                retValue = LaunchProcess(gameSignature.LaunchExe, launchParams);
            }
            else
            {
                // Reached when no helper file exists, no URL is set and no exe file exists; the
                // result stays false.
                LogMessage("RzGSC_LaunchGame", string.Format("Failed to launch {0}", guid));
            }

            return retValue;
        }

        /// <summary>
        /// Splits the path so the process starts from its own folder. For example, a path
        /// "Games\X\x.exe" gives WorkingDirectory "Games\X" and FileName "x.exe". With shell
        /// execute, the default on .NET Framework, WorkingDirectory is also where the file name is
        /// resolved, and the game sees its own folder as the current directory.
        /// </summary>
        private bool LaunchProcess(string launchPath, string launchParams)
        {
            Process procLaunch = new Process();
            procLaunch.StartInfo.WorkingDirectory = Path.GetDirectoryName(launchPath);
            procLaunch.StartInfo.FileName = System.IO.Path.GetFileName(launchPath);
            procLaunch.StartInfo.Arguments = launchParams;

            try
            {
                // Failures such as a missing file or denied access are logged with the full
                // exception text and reported as false instead of being thrown.
                procLaunch.Start();
            }
            catch (Exception ex)
            {
                LogMessage("LaunchProcess", string.Format("Failed to launch {0} | Reason: {1}", launchPath, ex.ToString()));
                return false;
            }
            finally
            {
                procLaunch.Dispose();
            }
            return true;
        }

        /// <summary>
        /// A one-off direct check of the Windows service, independent of the timer and of GSSIsUp.
        /// Only Running gives true, and any exception, such as the service not being installed,
        /// gives false.
        /// </summary>
        public bool GSSIsRunning()
        {
            try
            {
                ServiceController service = new ServiceController("Ixtelin Game Scanner");
                if (service.Status == ServiceControllerStatus.Running)
                { 
                    return true;
                }
                return false;
            }
            catch
            {
                //Something happended potentially in the case that the  service is not found
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Handle event
        /// </summary>
        /// 
        protected override void OnReceive(ClientPipeSocket socket, byte[] data)
        {
            //Parse event type
            RzGSPacketType packetType = (RzGSPacketType)data[0];
            // Header layout: byte 0 is the packet type, bytes 1-2 the command ID as UInt16, and
            // bytes 3-6 the body length as UInt32. The body starts at byte 7, and data must hold
            // at least these 7 bytes.
            RzGSPacketCmdID cmdID = (RzGSPacketCmdID)BitConverter.ToUInt16(data, 1);

            uint bodyLength = BitConverter.ToUInt32(data, 3);
            // Stays empty when the body length is 0, so handlers always get a non-null array.
            byte[] realData = new byte[0];

            LogMessage("IxtelinGameScannerServiceClient", "OnReceive (global)");

            // Only event packets are handled here; every other packet type is ignored by this
            // override.
            if (packetType == RzGSPacketType.GS_TYPE_EVENT)
            {
                if (bodyLength > 0)
                {
                    realData = new byte[bodyLength];
                    // Copies the body after the 7-byte header. For example, bodyLength 10 copies
                    // data[7] through data[16] into realData[0..9].
                    Array.Copy(data, 7, realData, 0, bodyLength);
                }
                HandleEvent(socket, cmdID, bodyLength, realData);
            }
        }

        /// <summary>
        /// Maps each command ID to a payload decoding and an event. The list, string and settings
        /// events are raised with the decoded payload as sender and EventArgs.Empty, so subscribers
        /// cast sender back to List&lt;GameSignature&gt;, string or GameSettings. Those cases
        /// deserialize even when nobody has subscribed; the game start and stop cases defer to
        /// helpers that check first.
        /// </summary>
        internal void HandleEvent(ClientPipeSocket socket, RzGSPacketCmdID cmdID, uint length, Byte[] realData)
        {
            switch (cmdID)
            {
                case RzGSPacketCmdID.GS_SCAN_FINISH_EVENT:
                    {
                        LogMessage("HandleEvent", "Scan Finish Event");
                        List<GameSignature> signatures = new List<GameSignature>();
                        // The preallocated list is replaced by the deserialized one, and that list
                        // becomes the event sender.
                        signatures = (List<GameSignature>)Common.DeserializeBytes2Object(typeof(List<GameSignature>), realData);
                        if (RGSSC_ScanFinishNotification != null)
                        {
                            this.RGSSC_ScanFinishNotification(signatures, EventArgs.Empty);
                        }
                        break;
                    }
                case RzGSPacketCmdID.GS_GAME_FOUND_EVENT:
                    {
                        LogMessage("HandleEvent", "Game Found Event");
                        GameSignature sig = new GameSignature();
                        // The sender is the single deserialized GameSignature, not a list.
                        sig = (GameSignature)Common.DeserializeBytes2Object(typeof(GameSignature), realData);
                        if (RGSSC_GameFoundNotification != null)
                        {
                            this.RGSSC_GameFoundNotification(sig, EventArgs.Empty);
                        }
                        break;
                    }
                case RzGSPacketCmdID.GS_LGL_UPDATED_EVENT:
                    {
                        LogMessage("HandleEvent", "Local Game List Updated Event");
                        List<GameSignature> signatures = new List<GameSignature>();
                        // Same decoding as the scan finish case: a List<GameSignature> passed as
                        // sender.
                        signatures = (List<GameSignature>)Common.DeserializeBytes2Object(typeof(List<GameSignature>), realData);
                        if (RGSSC_LocalGameListUpdatedNotification != null)
                        {
                            this.RGSSC_LocalGameListUpdatedNotification(signatures, EventArgs.Empty);
                        }
                        break;
                    }
                case RzGSPacketCmdID.GS_LGL_XML_UPDATED_EVENT:
                    {
                        LogMessage("HandleEvent", "Local Game List XML Updated Event");
                        List<GameSignature> signatures = new List<GameSignature>();
                        signatures = (List<GameSignature>)Common.DeserializeBytes2Object(typeof(List<GameSignature>), realData);
                        if (RGSSC_LocalGameListXMLUpdatedNotification != null)
                        {
                            this.RGSSC_LocalGameListXMLUpdatedNotification(signatures, EventArgs.Empty);
                        }
                        break;
                    }
                case RzGSPacketCmdID.GS_UGL_XML_UPDATED_EVENT:
                    {
                        LogMessage("HandleEvent", "User Game List XML Updated Event");
                        List<GameSignature> signatures = new List<GameSignature>();
                        signatures = (List<GameSignature>)Common.DeserializeBytes2Object(typeof(List<GameSignature>), realData);
                        if (RGSSC_UserGameListXMLUpdatedNotification != null)
                        {
                            this.RGSSC_UserGameListXMLUpdatedNotification(signatures, EventArgs.Empty);
                        }
                        break;
                    }
                case RzGSPacketCmdID.GS_MGL_XML_UPDATED_EVENT:
                    {
                        LogMessage("HandleEvent", "Master Game List XML Updated Event");
                        // Decoded as UTF-16 little-endian; the service must encode the text the
                        // same way or subscribers get garbled text.
                        string mglVersion = System.Text.Encoding.Unicode.GetString(realData);
                        if (RGSSC_MasterGameListXMLUpdatedNotification != null)
                        {
                            this.RGSSC_MasterGameListXMLUpdatedNotification(mglVersion, EventArgs.Empty);
                        }
                        break;
                    }
                case RzGSPacketCmdID.GS_FILE_DOWNLOAD_COMPLETE_EVENT:
                    {
                        LogMessage("HandleEvent", "File Download Complete Event");
                        // Same UTF-16 decoding; the resulting file name is the event sender.
                        string filename = System.Text.Encoding.Unicode.GetString(realData);
                        if (RGSSC_FileDownloadCompleteNotification != null)
                        {
                            this.RGSSC_FileDownloadCompleteNotification(filename, EventArgs.Empty);
                        }
                        break;
                    }
                case RzGSPacketCmdID.GS_UPDATE_CHECKING_COMPLETE_EVENT:
                    {
                        LogMessage("HandleEvent", "Update Checking Complete Event");
                        int gameCount = BitConverter.ToInt32(realData, 0);
                        if (RGSSC_UpdateCheckingCompleteNotification != null)
                        {
                            this.RGSSC_UpdateCheckingCompleteNotification(gameCount, EventArgs.Empty);
                        }
                        break;
                    }
                case RzGSPacketCmdID.GS_SETTINGS_LIST_UPDATE_EVENT:
                    {
                        LogMessage("HandleEvent", "Settings List Update Event");
                        GameSettings settings = new GameSettings();
                        // The event is static, so it reaches subscribers registered through any
                        // client instance in the process, whichever instance received the packet.
                        settings = (GameSettings)Common.DeserializeBytes2Object(typeof(GameSettings), realData);
                        if (RGSSC_SettingsListUpdateNotification != null)
                        {
                            RGSSC_SettingsListUpdateNotification(settings, EventArgs.Empty);
                        }
                        break;
                    }
                case RzGSPacketCmdID.GS_GAME_STARTED_EVENT:
                    {
                        LogMessage("HandleEvent", "Game Started Event");
                        // The start and stop cases hand the raw body to helpers that skip
                        // deserializing when no handler is attached.
                        HandleGameStartedEvent(realData);
                        break;
                    }
                case RzGSPacketCmdID.GS_GAME_STOPPED_EVENT:
                    {
                        LogMessage("HandleEvent", "Game Stopped Event");
                        HandleGameStoppedEvent(realData);
                        break;
                    }
                case RzGSPacketCmdID.GS_LOL_START_EVENT:
                    {
                        LogMessage("HandleEvent", "League of Legends Started Event");

                        HandleLoLStartedEvent(realData);
                        break;
                    }
                case RzGSPacketCmdID.GS_LOL_STOP_EVENT:
                    {
                        LogMessage("HandleEvent", "League of Legends Stopped Event");
                        HandleLoLStoppedEvent(realData);
                        break;
                    }
                case RzGSPacketCmdID.GS_GAME_STARTED_WITH_PID_EVENT:
                    {
                        LogMessage("HandleEvent", "Game Started With Pid Event");
                        HandleGameStartedWithPidEvent(realData);
                        break;
                    }

                case RzGSPacketCmdID.GS_GAME_STOPPED_WITH_PID_EVENT:
                    {
                        LogMessage("HandleEvent", "Game Stopped With Pid Event");
                        HandleGameStoppedWithPidEvent(realData);
                        break;
                    }
                // Unknown command IDs are silently dropped, so a new service event needs its own
                // case here before anyone sees it.
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Checks for subscribers before deserializing, so no decoding work is done when nothing
        /// listens.
        /// </summary>
        private void HandleGameStartedEvent(byte[] data)
        {
            LogMessage("HandleGameStartedEvent", "Game Started Event");
            if (GameStarted == null) return;

            // The as cast yields null when the payload deserializes to some other type, and the
            // handler then receives null.
            var signature = Common.DeserializeBytes2Object(typeof(GameSignature), data) as GameSignature;
            GameStarted(signature);
            return;
        }

        private void HandleGameStoppedEvent(byte[] data)
        {
            LogMessage("HandleGameStoppedEvent", "Game Stopped Event");
            if (GameStopped == null) return;

            var signature = Common.DeserializeBytes2Object(typeof(GameSignature), data) as GameSignature;
            GameStopped(signature);
            return;
        }

        private void HandleLoLStartedEvent(byte[] data)
        {
            LogMessage("HandleLoLStartedEvent", "League of Legends Started Event");
            if (LoLStarted == null) return;

            var signature = Common.DeserializeBytes2Object(typeof(GameSignature), data) as GameSignature;
            LoLStarted(signature);
            return;
        }

        private void HandleLoLStoppedEvent(byte[] data)
        {
            LogMessage("HandleLoLStoppedEvent", "League of Legends Stopped Event");
            if (LoLStopped == null) return;

            var signature = Common.DeserializeBytes2Object(typeof(GameSignature), data) as GameSignature;
            LoLStopped(signature);
            return;
        }

        private void HandleGameStartedWithPidEvent(byte[] data)
        {
            LogMessage("HandleGameStartedWithPidEvent", "Game Started With Pid Event");
            if (GameStartedWithPid == null) return;

            // The payload type is GameSignatureWithPid, not GameSignature, so it must be decoded
            // with that type.
            var signature = Common.DeserializeBytes2Object(typeof(GameSignatureWithPid), data) as GameSignatureWithPid;
            GameStartedWithPid(signature);
            return;
        }

        private void HandleGameStoppedWithPidEvent(byte[] data)
        {
            LogMessage("HandleGameStoppedWithPidEvent", "Game Stopped With Pid Event");
            if (GameStoppedWithPid == null) return;

            // Same null-on-mismatch behavior through the as cast as the other start and stop
            // helpers.
            var signature = Common.DeserializeBytes2Object(typeof(GameSignatureWithPid), data) as GameSignatureWithPid;
            GameStoppedWithPid(signature);
            return;
        }

        /// <summary>
        /// Static so the static heartbeat and event code can use it too. Each message is written
        /// twice: to standard output with a "+DEBUG: " prefix and, at Debug level, to log4net. For
        /// example, module "X" and msg "Y" become "(X): Y".
        /// </summary>
        private static void LogMessage(string module, string msg, byte level=0 )
        {
            string message = String.Format("({0}): {1}", module, msg);

            System.Console.WriteLine("+DEBUG: " + message);
            if (log != null)
                log.Debug(message);
        }
    }
}
