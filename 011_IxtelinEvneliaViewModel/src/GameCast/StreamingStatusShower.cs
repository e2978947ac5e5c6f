/*
 * Tracks whether a live stream or a local recording is running, and exposes that state, the
 * elapsed time and the current game name for binding. One shared instance subscribes to
 * FPSService's streaming, recording and game events when it is constructed. Those handlers set
 * Status or RecordStatus, whose setters flip IsStreaming and IsRecording so that making one active
 * clears the other. A one-second timer runs only while a stream is Live or a recording has
 * Started, and on each tick it copies the service's elapsed time into StreamingTime. The two stop
 * commands call FPSService and use IsStopping to refuse further clicks until the stop finishes.
 */
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Model.Gamecast;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Text;
using System.Timers;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    public class StreamingStatusShower : SlideBaseViewModel
    {
        /// <summary>
        /// The constructor is private, so the static field is the only place an instance is made.
        /// The subscriptions made here stay in place until Cleanup removes them.
        /// </summary>
        private StreamingStatusShower()
        {
            FPSService.Instance.StreamingStatusChanged += new EventHandler<StreamingStatus>(Instance_StreamingStatusChanged);
            FPSService.Instance.RecordingStatusChanged += new EventHandler<RecordingStatus>(Instance_RecordingStatusChanged);
            FPSService.Instance.GameChanged += Instance_GameChanged;

            // A language change only re-raises Status, so bindings on Status are evaluated again
            // under the new language.
            MessengerInstance.Register<NotificationMessage<LanguageType>>(this, LanguageTypeChanged);

            // This System.Timers.Timer has no SynchronizingObject, so Elapsed fires on a
            // thread-pool thread and timer_Elapsed runs off the UI thread. The 1000 ms interval
            // gives one refresh per second. The timer is created stopped, and only the status
            // handlers start and stop it.
            timer = new Timer();
            timer.Interval = 1000;
            timer.Elapsed += timer_Elapsed;
        }

        private Timer timer;

        private static StreamingStatusShower instance = new StreamingStatusShower();
        public static StreamingStatusShower Instance
        {
            get { return instance; }
        }

        private string gameName;
        public string GameName
        {
            get { return gameName; }
            set
            {
                if (value != gameName)
                {
                    gameName = value;
                    RaisePropertyChanged(() => this.GameName);
                }
            }
        }

        private TimeSpan streamingTime;
        /// <summary>
        /// The setter raises no notification for StreamingTime itself, only for
        /// StreamingTimeString. It raises on every assignment, even when the value is unchanged, so
        /// every timer tick refreshes the text.
        /// </summary>
        public TimeSpan StreamingTime
        {
            get { return streamingTime; }
            set
            {
                streamingTime = value;

                RaisePropertyChanged(() => this.StreamingTimeString);
            }
        }

        /// <summary>
        /// Formats the time as [h:]mm:ss. For example, 3725 s has TotalHours 1.03, so the result is
        /// "1" + ":" + "02:05" = "1:02:05". 65 s is under an hour and gives "01:05". Hours are not
        /// wrapped at 24 because TotalHours is cast instead of taking the Hours component: 90000 s
        /// gives "25:00:00". Zero gives an empty string, so nothing shows before timing starts.
        /// </summary>
        public string StreamingTimeString
        {
            get
            {
                if (streamingTime.TotalSeconds == 0)
                {
                    return "";
                }

                StringBuilder builder = new StringBuilder();
                if (streamingTime.TotalHours >= 1)
                {
                    builder.Append((int)streamingTime.TotalHours);
                    builder.Append(":");
                }
                builder.Append(streamingTime.ToString("mm\\:ss"));

                return builder.ToString();
            }
        }

        private StreamingStatus status = StreamingStatus.Complete;
        public StreamingStatus Status
        {
            get
            {
                return status;
            }

            set
            {
                if (value != status)
                {
                    status = value;

                    // Every status other than Complete counts as streaming and clears IsRecording.
                    // isStopping is written as a field here, so no IsStopping notification is
                    // raised.
                    if (status != StreamingStatus.Complete)
                    {
                        IsStreaming = true;
                        IsRecording = false;
                        isStopping = false;
                    }
                    else
                    {
                        IsStreaming = false;
                    }
                                        
                    RaisePropertyChanged(() => this.Status);
                }
            }
        }


        private RecordingStatus recordStatus = RecordingStatus.Stopped;
        public RecordingStatus RecordStatus
        {
            get
            {
                return recordStatus;
            }

            set
            {
                if (value != recordStatus)
                {
                    recordStatus = value;

                    // Only Started counts as recording, and every other value only clears
                    // IsRecording. Like Status, this resets isStopping without notifying.
                    if (recordStatus == RecordingStatus.Started)
                    {
                        this.IsRecording = true;
                        IsStreaming = false;
                        isStopping = false;
                    }
                    else
                    {
                        IsRecording = false;
                    }

                    RaisePropertyChanged(() => this.RecordStatus);
                }
            }
        }

        private bool isStreaming;
        public bool IsStreaming
        {
            get
            {
                return isStreaming;
            }
            set
            {
                if (value != isStreaming)
                {
                    isStreaming = value;
                    RaisePropertyChanged(() => this.IsStreaming);
                }
            }
        }

        private bool isRecording;
        public bool IsRecording
        {
            get
            {
                return isRecording;
            }
            set
            {
                if (value != isRecording)
                {
                    isRecording = value;
                    RaisePropertyChanged(() => this.IsRecording);
                }
            }
        }

        void Instance_GameChanged(object sender, string e)
        {
            GameName = e;
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Reads the stream clock while IsStreaming is set and the recording clock otherwise.
            // The result replaces StreamingTime, which re-raises StreamingTimeString.
            if (IsStreaming)
            {
                StreamingTime = FPSService.Instance.GetStreamingTime();
            }
            else
            {
                StreamingTime = FPSService.Instance.GetRecordingTime();
            }
        }

        void Instance_RecordingStatusChanged(object sender, RecordingStatus e)
        {
            // RecordStatus is assigned first so that IsRecording and IsStreaming are updated
            // before the timer changes. Both branches reset the shown time to zero; Started starts
            // the timer and every other status stops it.
            RecordStatus = e;

            if (RecordStatus == RecordingStatus.Started)
            {
                StreamingTime = TimeSpan.Zero;
                timer.Start();
            }
            else
            {
                StreamingTime = TimeSpan.Zero;
                timer.Stop();
            }
        }

        void Instance_StreamingStatusChanged(object sender, StreamingStatus e)
        {
            // Only Live starts the timer. A status that is neither Live nor Complete still sets
            // IsStreaming in the Status setter, but here it stops the timer and leaves the time at
            // zero.
            Status = e;
            if (Status == StreamingStatus.Live)
            {
                StreamingTime = TimeSpan.Zero;
                timer.Start();
            }
            else
            {
                StreamingTime = TimeSpan.Zero;
                timer.Stop();
            }
        }

        private async void LanguageTypeChanged(NotificationMessage<LanguageType> msg)
        {
            RaisePropertyChanged(() => this.Status);
        }

        /// <summary>
        /// 发送消息通知到页面，是否显示tip
        /// </summary>
        /// <param name="isShow"></param>
        public void SendShowTipMsg(bool isShow)
        {
            // Wraps the flag in a GamecastStreamingtipNotifyMessage and raises OnTipStatusChanged;
            // with no subscribers, nothing happens.
            if (OnTipStatusChanged != null)
            {
                OnTipStatusChanged(this, new GamecastStreamingtipNotifyMessage() { IsShowTip = isShow });
            }
        }

        public void Init()
        {
            
        }

        public event EventHandler<GamecastStreamingtipNotifyMessage> OnTipStatusChanged;

        /// <summary>
        /// True while a stop command is awaiting FPSService. The CanExecute of both stop commands
        /// reads this field.
        /// </summary>
        private bool isStopping = false;
        public bool IsStopping
        {
            get { return isStopping; }
            set
            {
                if (isStopping != value)
                {
                    isStopping = value;

                    RaisePropertyChanged(() => this.IsStopping);
                }
            }
        }

        private RelayCommand _stopStreamCommand;
        public ICommand StopStreamCommand
        {
            get
            {
                if (_stopStreamCommand == null)
                {
                    // IsStopping is set before the await and cleared after it, so CanExecute
                    // returns false during the call. The time is zeroed only after the stop
                    // completes. If StopStreamingAsync throws, the two lines after the await do
                    // not run.
                    _stopStreamCommand = new RelayCommand(
                            async () =>
                            {
                                IsStopping = true;
                                await FPSService.Instance.StopStreamingAsync();
                                StreamingTime = TimeSpan.Zero;
                                IsStopping = false;
                            },
                            () => !isStopping);

                }

                return _stopStreamCommand;
            }
        }

        private RelayCommand _stopRecordingCommand;
        public ICommand StopRecordingCommand
        {
            get
            {
                if (_stopRecordingCommand == null)
                {
                    // Follows the same pattern as the stream command but calls StopRecordingAsync.
                    // Both commands share isStopping, so either one running disables both.
                    _stopRecordingCommand = new RelayCommand(
                            async () =>
                            {
                                IsStopping = true;
                                await FPSService.Instance.StopRecordingAsync();
                                StreamingTime = TimeSpan.Zero;
                                IsStopping = false;
                            },
                            () => !isStopping);

                }

                return _stopRecordingCommand;
            }
        }

        public override void Cleanup()
        {
            // Removes each subscription made in the constructor and stops the timer. After this
            // the shared instance no longer follows status or game changes.
            MessengerInstance.Unregister<NotificationMessage<LanguageType>>(this, LanguageTypeChanged);

            FPSService.Instance.StreamingStatusChanged -= Instance_StreamingStatusChanged;
            FPSService.Instance.RecordingStatusChanged -= Instance_RecordingStatusChanged;
            FPSService.Instance.GameChanged -= Instance_GameChanged;

            timer.Stop();
            base.Cleanup();
        }
    }
}
