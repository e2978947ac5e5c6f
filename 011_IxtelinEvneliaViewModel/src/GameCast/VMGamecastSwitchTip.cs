/*
 * Asks the user to confirm stopping the active stream or recording, in a modal tip. The
 * constructor takes a snapshot of the FPSService state and the last game title. StopCommand acts
 * on that snapshot and closes the modal, while CancelCommand only closes it.
 */
using System.Windows.Input;
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    public class VMGamecastSwitchTip : SlideBaseViewModel
    {
        #region Properties

        private bool isStreaming;

        public bool IsStreaming
        {
            get { return isStreaming; }
            set
            {
                if (value != isStreaming)
                {
                    isStreaming = value;
                    RaisePropertyChanged("IsStreaming");
                }
            }
        }

        private bool isRecording;

        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                if (value != isRecording)
                {
                    isRecording = value;
                    RaisePropertyChanged("IsRecording");
                }
            }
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
                    RaisePropertyChanged("GameName");
                }
            }
        }

        private RelayCommand _stopCommand;
        public ICommand StopCommand
        {
            get
            {
                // At most one stop is issued. The stop calls are not awaited, so the modal closes
                // while stopping may still be under way.
                return _stopCommand ?? (_stopCommand = new RelayCommand(() =>
                {
                    if (IsStreaming)
                    {
                        FPSService.Instance.StopStreamingAsync();
                    }
                    else if (IsRecording)
                    {
                        FPSService.Instance.StopRecordingAsync();
                    }
                    ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                }));
            }
        }

        private RelayCommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
                {
                    ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                }));
            }
        }
        #endregion

        public VMGamecastSwitchTip()
        {
            // Streaming is checked first, so when both streaming and recording are active only
            // IsStreaming is set, and Stop ends only the stream.
            if (FPSService.Instance.IsStreaming)
            {
                IsStreaming = true;
            }
            else if (FPSService.Instance.IsRecording)
            {
                IsRecording = true;
            }
            // GameName is null when there is no last game title info. These values are read once
            // here and are not refreshed while the tip is open.
            GameName = FPSService.Instance.LastGameTitleInfo?.GameName;
        }
    }
}
