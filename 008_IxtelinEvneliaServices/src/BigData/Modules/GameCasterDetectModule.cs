/*
 * Collects telemetry about capture, recording and streaming sessions, plus several kinds of caster
 * settings, in in-memory lists, and writes each non-empty list to its own .avro file under the
 * base class's Directory through dcsService. Starting a recording or stream creates a GUID session
 * ID in _lastGuid, which the matching stop call and the streaming timer share. The same ID goes to
 * the avro action list, the DataTracking client and, for streams, the game store. While a stream
 * is active, a one-shot timer posts an End streaming action to the game store about every ten
 * seconds and re-arms after each post, until the stop clears the ID and disposes the timer. Public
 * entry points return at once because the private helpers are async void.
 */
namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    using DataTracking;

    using GameStore;
    using global::System;
    using global::System.Threading.Tasks;
    using global::System.IO;
    using global::System.Collections.Generic;
    using global::System.Threading;

    using Ixtelin.Evnelia.Model.FPS;

    using Ixtelin.Evnelia.Model;
    using Ixtelin.Evnelia.Model.BigData;
    using Ixtelin.Evnelia.Model.DataTracking;

    using Ixtelin.Evnelia.Services.DataTracking;
    using Ixtelin.Evnelia.Services.GameStore;

    using Ixtelin.Evnelia.Model.BigData.Interfaces;

    using Ixtelin.Evnelia.Services.SSO;

    /// <summary>
    /// GameCasterDetectModule
    /// </summary>
    internal class GameCasterDetectModule : BaseDetectModule, IGameCasterDetectModule
    {
        #region Instance fields and properties

        /// <summary>
        /// SerializeAvroDataToFileAync
        /// </summary>
        /// <returns>Task</returns>
        public async override Task SerializeAvroDataToFileAync()
        {
            // Each list is written only when it holds entries, so empty categories produce no
            // file; the lists are not cleared in this method.
            if (_actions.Count > 0)
            {
                string avroDataPath = Path.Combine(Directory, GameCasterAvroDataFileName);

                // All nine calls pass the same DCSService.Metas and differ only in list and file
                // name; the awaits run one after another, so files are written in this order.
                await dcsService.SerializeAvroDataToFileAync(_actions, DCSService.Metas, avroDataPath);
            }

            if (_basicConfigs.Count > 0)
            {
                string path = Path.Combine(Directory, GameCasterBasicConfigAvroFileName);

                await dcsService.SerializeAvroDataToFileAync(_basicConfigs, DCSService.Metas, path);
            }

            if (_streamConfigs.Count > 0)
            {
                string path = Path.Combine(Directory, GameCasterStreamConfigAvroFileName);

                await dcsService.SerializeAvroDataToFileAync(_streamConfigs, DCSService.Metas, path);
            }

            if (_captureConfigs.Count > 0)
            {
                string path = Path.Combine(Directory, GameCasterCaptureConfigAvroFileName);

                await dcsService.SerializeAvroDataToFileAync(_captureConfigs, DCSService.Metas, path);
            }

            if (_devicesConfigs.Count > 0)
            {
                string path = Path.Combine(Directory, GameCasterDevicesConfigAvroFileName);

                await dcsService.SerializeAvroDataToFileAync(_devicesConfigs, DCSService.Metas, path);
            }

            if (_fpsConfigs.Count > 0)
            {
                string path = Path.Combine(Directory, GameCasterFPSConfigAvroFileName);

                await dcsService.SerializeAvroDataToFileAync(_fpsConfigs, DCSService.Metas, path);
            }

            if (_shortcutKeyConfigs.Count > 0)
            {
                string path = Path.Combine(Directory, GameCasterShortcutKeysAvroFileName);

                await dcsService.SerializeAvroDataToFileAync(_shortcutKeyConfigs, DCSService.Metas, path);
            }

            if (_simbaConfigs.Count > 0)
            {
                string path = Path.Combine(Directory, GameCasterSimbaConfigAvroFileName);

                await dcsService.SerializeAvroDataToFileAync(_simbaConfigs, DCSService.Metas, path);
            }

            if (_simbaPlugEvents.Count > 0)
            {
                string path = Path.Combine(Directory, SimbaPlugEventAvroFileName);

                await dcsService.SerializeAvroDataToFileAync(_simbaPlugEvents, DCSService.Metas, path);
            }
        }

        /// <summary>
        /// Capture Image
        /// </summary>
        /// <param name="gameName">gameName</param>
        public void CaptureImage(string gameName)
        {
            // Returns before the work finishes: the helper is async void, so callers cannot await
            // or observe its completion.
            this.CaptureImageBigData(gameName);
        }

        /// <summary>
        /// Capture events carry no session ID, so they are independent of _lastGuid.
        /// </summary>
        private async void CaptureImageBigData(string gameName)
        {
            // Timestamp comes from DCSFormater.GetUtcNow when the action is built, not when it is
            // written.
            var action = new GameCaster
            {
                ActionType = GameCasterActionTypes.CaptureImage,
                Timestamp = DCSFormater.GetUtcNow(),
                GameName = gameName
            };

            _actions.Add(action);

            // Each action append is followed by this attempt; the Set* methods and
            // RecordSimbaPlugEvent append without it.
            await this.TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Start Recording
        /// </summary>
        /// <param name="gameName">gameName</param>
        /// <param name="deviceName">deviceName</param>
        public void StartRecording(string gameName, string deviceName)
        {
            // A new GUID per start; assigning it to _lastGuid replaces any earlier ID, so a later
            // stop reports only this session. Recording and streaming share this one field.
            string sessionID = _lastGuid = Guid.NewGuid().ToString();

            this.StartRecordingBigData(gameName, deviceName, sessionID);

            // Both helpers receive the same sessionID so the avro action and the DataTracking
            // record can be matched; each fails independently and only logs.
            this.StartRecordingDataTracking(gameName, deviceName, sessionID);
        }

        private async void StartRecordingBigData(string gameName, string deviceName, string sessionID)
        {
            // The try keeps exceptions from escaping an async void method, where they would be
            // raised on the synchronization context or the thread pool instead of reaching the
            // caller.
            try
            {
                // lastGameName is assigned only here and is later posted by
                // StreamingTimerCallback.
                lastGameName = gameName;

                var action = new GameCaster
                {
                    ActionType = GameCasterActionTypes.StartRecording,
                    SessionID = sessionID,
                    Timestamp = DCSFormater.GetUtcNow(),
                    GameName = gameName,
                    ExternalDevice = deviceName
                };

                _actions.Add(action);

                await this.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StartRecordingBigData failed.\r\n{ex}");
            }
        }

        /// <summary>
        /// Sends the start event to DataTracking; a failing PutRecordAsync is logged and does not
        /// affect the avro path.
        /// </summary>
        private async void StartRecordingDataTracking(string gameName, string deviceName, string sessionID)
        {
            try
            {
                // The client is fetched on every call rather than kept in the module.
                DataTrackingClient dataTrackingClient = DataTrackingService.Default.GetClient(false);
                RecordVideoStartData recordVideoStartData = new RecordVideoStartData()
                {
                    GameName = gameName,
                    Session = sessionID,
                    ExternalDevice = deviceName
                };

                await dataTrackingClient.PutRecordAsync(recordVideoStartData);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StartRecordingDataTracking failed.\r\n{ex}");
            }
        }

        /// <summary>
        /// Start Streaming
        /// </summary>
        /// <param name="gameName">gameName</param>
        /// <param name="streamingPlatform">streamingPlatform</param>
        /// <param name="deviceName">deviceName</param>
        /// <param name="isWinonaExist">isWinonaExist</param>
        public void StartStreaming(string gameName, StreamingPlatform streamingPlatform, string deviceName, bool isWinonaExist)
        {
            // Same session scheme as StartRecording; three independent sinks are notified with one
            // ID.
            string sessionID = _lastGuid = Guid.NewGuid().ToString();

            this.StartStreamingBigData(gameName, streamingPlatform, deviceName, isWinonaExist, sessionID);

            this.StartStreamingDataTracking(gameName, streamingPlatform, deviceName, isWinonaExist, sessionID);

            // StartStreamingDeals creates its timer before its first await, so the timer already
            // exists for StopStreaming to dispose when StartStreaming returns.
            this.StartStreamingDeals(gameName, streamingPlatform, deviceName, isWinonaExist, sessionID);
        }

        private async void StartStreamingBigData(string gameName, StreamingPlatform streamingPlatform, string deviceName, bool isWinonaExist, string sessionID)
        {
            try
            {
                // Enum.Parse maps StreamingPlatform to StreamingServiceTypes by member name: a
                // platform whose name exists in both enums converts to that member, while a name
                // missing from StreamingServiceTypes throws ArgumentException, caught below, so no
                // StartStreaming action is added.
                var action = new GameCaster
                {
                    ActionType = GameCasterActionTypes.StartStreaming,
                    SessionID = sessionID,
                    Timestamp = DCSFormater.GetUtcNow(),
                    GameName = gameName,
                    ExternalDevice = deviceName,
                    IsWinonaExsit = isWinonaExist,
                    ServiceType = (StreamingServiceTypes)Enum.Parse(typeof(StreamingServiceTypes), streamingPlatform.ToString()),
                };

                // Reached only when Enum.Parse succeeded.
                _actions.Add(action);

                await this.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StartStreamingBigData failed.\r\n{ex}");
            }
        }

        private async void StartStreamingDataTracking(string gameName, StreamingPlatform streamingPlatform, string deviceName, bool isWinonaExist, string sessionID)
        {
            try
            {
                DataTrackingClient dataTrackingClient = DataTrackingService.Default.GetClient(false);
                StreamingStartData streamingStartData = new StreamingStartData()
                {
                    GameName = gameName,
                    Session = sessionID,
                    ExternalDevice = deviceName,
                    IsWinonaExist = isWinonaExist,
                    ServiceType = streamingPlatform.ToString()
                };

                await dataTrackingClient.PutRecordAsync(streamingStartData);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StartStreamingDataTracking failed.\r\n{ex}");
            }
        }

        /// <summary>
        /// Creates the timer, posts the Start action to the game store, then arms the timer; each
        /// step has its own try, so a failed post still arms the timer.
        /// </summary>
        private async void StartStreamingDeals(string gameName, StreamingPlatform streamingPlatform, string deviceName, bool isWinonaExist, string sessionID)
        {
            try
            {
                lock (_syncObj)
                {
                    // Disposing the previous stream's timer first means two starts in a row leave
                    // a single live timer referenced.
                    if (_streamingTimer != null)
                    {
                        _streamingTimer.Dispose();
                        _streamingTimer = null;
                    }

                    // Created dormant, with due time and period both Infinite, so no callback
                    // fires before the Start post has been attempted.
                    _streamingTimer = new Timer(StreamingTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StartStreamingDeals create timer failed.\r\n{ex}");
            }

            try
            {
                // A new client and AccountService are built for every post.
                GameStoreClientEx gameStoreClient = new GameStoreClientEx(new AccountService());
                var response = await gameStoreClient.PostStreamingUserData
                    (Ixtelin.GameStore.Models.StreamingActions.Start, sessionID, streamingPlatform.ToString(), gameName, deviceName);
                // A non-success status is thrown and caught right below, which logs status, HTTP
                // code and description; nothing is retried.
                if (response.Status != Ixtelin.GameStore.GameStoreResponseStatuses.Success)
                {
                    throw new Exception($"PostStreamingUserData failed, status:{response.Status}, http code:{response.HttpStatusCode}, message:{response.Description}");
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StartStreamingDeals failed.\r\n{ex}");
            }

            try
            {
                lock (_syncObj)
                {
                    if (_streamingTimer != null)
                    {
                        // The null check skips arming when StopStreaming disposed the timer during
                        // the await. A 10000 ms due time with period Infinite makes it one-shot;
                        // StreamingTimerCallback re-arms it after each post.
                        _streamingTimer.Change(10000, Timeout.Infinite);
                    }
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StartStreamingDeals start timer failed.\r\n{ex}");
            }
        }

        /// <summary>
        /// StopRecording
        /// </summary>
        /// <param name="gameName">gameName</param>
        public void StopRecording(string gameName)
        {
            // Holds the ID from the last start, recording or streaming; null means no session is
            // open or a stop already consumed it, so nothing is sent.
            string sessionID = _lastGuid;
            if (sessionID == null)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StopRecording lastGuid is null, gameName:{gameName}");
                return;
            }

            // Cleared before the helpers run, so a repeated stop is ignored and
            // StreamingTimerCallback stops posting at its next tick.
            _lastGuid = null;

            this.StopRecordBigData(gameName, sessionID);
            this.StopRecordRecording(gameName, sessionID);
        }

        private async void StopRecordBigData(string gameName, string sessionID)
        {
            try
            {
                var action = new GameCaster
                {
                    ActionType = GameCasterActionTypes.StopRecording,
                    SessionID = sessionID,
                    Timestamp = DCSFormater.GetUtcNow(),
                    GameName = gameName
                };

                _actions.Add(action);

                await this.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StopRecordBigData failed.\r\n{ex}");
            }
        }

        /// <summary>
        /// Sends the end-of-recording record to DataTracking with the same session ID used at
        /// start.
        /// </summary>
        private async void StopRecordRecording(string gameName, string sessionID)
        {
            try
            {
                DataTrackingClient dataTrackingClient = DataTrackingService.Default.GetClient(false);
                RecordVideoEndData recordVideoEndData = new RecordVideoEndData()
                {
                    GameName = gameName,
                    Session = sessionID
                };

                await dataTrackingClient.PutRecordAsync(recordVideoEndData);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StopRecordRecording failed.\r\n{ex}");
            }
        }

        /// <summary>
        /// StopStreaming
        /// </summary>
        /// <param name="gameName">gameName</param>
        public void StopStreaming(string gameName)
        {
            // Same consume-once rule as StopRecording; because the ID field is shared, a
            // StopRecording after StartStreaming would already have cleared it and this call
            // returns early.
            string sessionID = _lastGuid;
            if (sessionID == null)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StopStreaming lastGuid is null, gameName:{gameName}");
                return;
            }

            _lastGuid = null;

            this.StopStreamingBigData(gameName, sessionID);
            this.StopStreamingDataTracking(gameName, sessionID);
            // StopStreamingDeals disposes the timer before its await, so that happens
            // synchronously inside this call.
            this.StopStreamingDeals(gameName, sessionID);
        }

        private async void StopStreamingBigData(string gameName, string sessionID)
        {
            try
            {
                var action = new GameCaster
                {
                    ActionType = GameCasterActionTypes.StopStreaming,
                    SessionID = sessionID,
                    Timestamp = DCSFormater.GetUtcNow(),
                    GameName = gameName
                };

                _actions.Add(action);

                await this.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StopStreamingBigData failed.\r\n{ex}");
            }
        }

        private async void StopStreamingDataTracking(string gameName, string sessionID)
        {
            try
            {
                DataTrackingClient dataTrackingClient = DataTrackingService.Default.GetClient(false);
                StreamingEndData streamingEndData = new StreamingEndData()
                {
                    GameName = gameName,
                    Session = sessionID
                };

                await dataTrackingClient.PutRecordAsync(streamingEndData);
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StopStreamingDataTracking failed.\r\n{ex}");
            }
        }

        /// <summary>
        /// Disposes the timer, then posts End to the game store; a callback already in flight finds
        /// _streamingTimer null afterwards and does not re-arm.
        /// </summary>
        private async void StopStreamingDeals(string gameName, string sessionID)
        {
            try
            {
                lock (_syncObj)
                {
                    if (_streamingTimer != null)
                    {
                        _streamingTimer.Dispose();
                        _streamingTimer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StopStreaming stop timer failed.\r\n{ex}");
            }

            try
            {
                GameStoreClientEx gameStoreClient = new GameStoreClientEx(new AccountService());
                // End carries only session ID and game name; platform and device are sent as empty
                // strings.
                var response = await gameStoreClient.PostStreamingUserData
                    (Ixtelin.GameStore.Models.StreamingActions.End, sessionID, string.Empty, gameName, string.Empty);
                if (response.Status != Ixtelin.GameStore.GameStoreResponseStatuses.Success)
                {
                    throw new Exception($"PostStreamingUserData failed, status:{response.Status}, http code:{response.HttpStatusCode}, message:{response.Description}");
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StopStreaming deals data failed.\r\n{ex}");
            }
        }

        /// <summary>
        /// Set BasicConfig
        /// </summary>
        /// <param name="config">config</param>
        public void SetBasicConfig(GameCasterBasicConfig config)
        {
            // Set* methods only append; nothing is replaced or deduplicated, so repeated calls
            // keep every config, and none of them triggers serialization.
            _basicConfigs.Add(config);
        }

        /// <summary>
        /// Set StreamConfig
        /// </summary>
        /// <param name="config">config</param>
        public void SetStreamConfig(GameCasterStreamConfig config)
        {
            _streamConfigs.Add(config);
        }

        /// <summary>
        /// Set CaptureConfig
        /// </summary>
        /// <param name="config">config</param>
        public void SetCaptureConfig(GameCasterCaptureConfig config)
        {
            _captureConfigs.Add(config);
        }

        /// <summary>
        /// Set DevicesConfig
        /// </summary>
        /// <param name="config">config</param>
        public void SetDevicesConfig(GameCasterDevicesConfig config)
        {
            _devicesConfigs.Add(config);
        }

        /// <summary>
        /// Set FPSConfig
        /// </summary>
        /// <param name="config">config</param>
        public void SetFPSConfig(GameCasterFPSConfig config)
        {
            _fpsConfigs.Add(config);
        }

        /// <summary>
        /// Set ShortcutKeyConfig
        /// </summary>
        /// <param name="config">config</param>
        public void SetShortcutKeyConfig(GameCasterShortcutKeyConfig config)
        {
            _shortcutKeyConfigs.Add(config);
        }

        /// <summary>
        /// Set SimbaConfig
        /// </summary>
        /// <param name="config">config</param>
        public void SetSimbaConfig(GameCasterSimbaConfig config)
        {
            _simbaConfigs.Add(config);
        }

        /// <summary>
        /// RecordSimbaPlugEvent
        /// </summary>
        /// <param name="actionType">actionType</param>
        public void RecordSimbaPlugEvent(Model.BigData.SimbaPlugEventActionTypes actionType)
        {
            // Timestamped at call time like the actions, and kept until
            // SerializeAvroDataToFileAync writes SimbaPlugEvent.avro.
            SimbaPlugEvent simbaPlugEvent = new SimbaPlugEvent()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                ActionType = actionType
            };

            _simbaPlugEvents.Add(simbaPlugEvent);
        }

        /// <summary>
        /// Runs on a thread-pool thread when the one-shot timer fires; posts an End action for the
        /// current session to the game store, then re-arms for another 10 s.
        /// </summary>
        private async void StreamingTimerCallback(object state)
        {
            try
            {
                string sessionID = this._lastGuid;
                // A null ID means the stream stopped; returning without Change leaves the timer
                // dormant.
                if (sessionID == null)
                {
                    UtilityHelper.PrintLog("[GameCasterDetectModule] StreamingTimerCallback lastGuid is null");
                    return;
                }

                try
                {
                    GameStoreClientEx gameStoreClient = new GameStoreClientEx(new AccountService());
                    // lastGameName falls back to empty when no recording has ever started.
                    var response = await gameStoreClient.PostStreamingUserData
                        (Ixtelin.GameStore.Models.StreamingActions.End, sessionID, string.Empty, lastGameName ?? string.Empty, string.Empty);
                    if (response.Status != Ixtelin.GameStore.GameStoreResponseStatuses.Success)
                    {
                        throw new Exception($"PostStreamingUserData failed, status:{response.Status}, http code:{response.HttpStatusCode}, message:{response.Description}");
                    }
                }
                catch (Exception ex)
                {
                    UtilityHelper.PrintLog($"[GameCasterDetectModule] PostStreamingUserData failed.\r\n{ex}");
                }

                // Re-arming only after the awaited post completes keeps posts from overlapping, so
                // the interval is 10 s plus the post's duration; the inner catch keeps a failed
                // post from ending the loop.
                lock (_syncObj)
                {
                    if (_streamingTimer != null)
                    {
                        _streamingTimer.Change(10000, Timeout.Infinite);
                    }
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[GameCasterDetectModule] StreamingTimerCallback failed.\r\n{ex}");
            }
        }

        /// <summary>
        /// Pending records for SerializeAvroDataToFileAync, one list per avro file; they are filled
        /// from caller threads and async continuations without any lock.
        /// </summary>
        IList<GameCaster> _actions = new List<GameCaster>();
        List<GameCasterBasicConfig> _basicConfigs = new List<GameCasterBasicConfig>();
        List<GameCasterStreamConfig> _streamConfigs = new List<GameCasterStreamConfig>();
        List<GameCasterCaptureConfig> _captureConfigs = new List<GameCasterCaptureConfig>();
        List<GameCasterDevicesConfig> _devicesConfigs = new List<GameCasterDevicesConfig>();
        List<GameCasterFPSConfig> _fpsConfigs = new List<GameCasterFPSConfig>();
        List<GameCasterShortcutKeyConfig> _shortcutKeyConfigs = new List<GameCasterShortcutKeyConfig>();
        List<GameCasterSimbaConfig> _simbaConfigs = new List<GameCasterSimbaConfig>();
        List<SimbaPlugEvent> _simbaPlugEvents = new List<SimbaPlugEvent>();

        /// <summary>
        /// Session ID of the latest start, cleared by either stop; read by StreamingTimerCallback
        /// without locking.
        /// </summary>
        string _lastGuid;
        /// <summary>
        /// Null until the first recording starts; never cleared.
        /// </summary>
        string lastGameName;

        /// <summary>
        /// Guards only _streamingTimer: creation, disposal and each Change happen under it.
        /// </summary>
        object _syncObj = new object();

        /// <summary>
        /// Null when no stream is active; replaced on each stream start.
        /// </summary>
        Timer _streamingTimer;

        #endregion

        #region Static fields and properties

        /// <summary>
        /// File names under Directory, one per list in SerializeAvroDataToFileAync.
        /// </summary>
        private const string GameCasterAvroDataFileName = @"GameCaster.avro";
        private const string GameCasterBasicConfigAvroFileName = @"GameCasterBasicConfig.avro";
        private const string GameCasterStreamConfigAvroFileName = @"GameCasterStreamConfig.avro";
        private const string GameCasterCaptureConfigAvroFileName = @"GameCasterCaptureConfig.avro";
        private const string GameCasterDevicesConfigAvroFileName = @"GameCasterDevicesConfig.avro";
        private const string GameCasterFPSConfigAvroFileName = @"GameCasterFPSConfig.avro";
        private const string GameCasterShortcutKeysAvroFileName = @"GameCasterShortcutKeysConfig.avro";
        private const string GameCasterSimbaConfigAvroFileName = @"GameCasterSimbaConfig.avro";
        private const string SimbaPlugEventAvroFileName = @"SimbaPlugEvent.avro";

        #endregion
    }
}
