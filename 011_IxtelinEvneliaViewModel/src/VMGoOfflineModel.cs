using System;
using System.Windows.Input;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// Asks the user to confirm going offline by hand (GoOfflineMode), or going back online (not GoOfflineMode).
    /// Closed tells the mode the user chose: the proposed one when confirmed, the current one when cancelled.
    /// </summary>
    public class VMGoOfflineModel : BaseViewModel
    {
        public const string GoOfflineModePropertyName = "GoOfflineMode";

        private bool _goOfflineMode = true;

        public bool GoOfflineMode
        {
            get { return _goOfflineMode; }
            set
            {
                if (_goOfflineMode != value)
                {
                    _goOfflineMode = value;
                    RaisePropertyChanged(GoOfflineModePropertyName);
                }
            }
        }

        private RelayCommand _confirmCommand;

        public ICommand ConfirmCommand
        {
            get { return _confirmCommand ?? (_confirmCommand = new RelayCommand(() => Close(GoOfflineMode))); }
        }

        private RelayCommand _cancelCommand;

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => Close(!GoOfflineMode))); }
        }

        public event EventHandler<GoOfflineModeEventArgs> Closed;

        private void Close(bool goOfflineMode)
        {
            ViewModelLocator.MainWindowVM.CloseModalWindow(this);

            EventHandler<GoOfflineModeEventArgs> handler = Closed;
            if (handler != null)
            {
                handler(this, new GoOfflineModeEventArgs(goOfflineMode));
            }
        }
    }
}
