/*
 * Backs a modal window whose single command closes that window through the main window view model.
 */
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    public class VMProSuspendedInfo : BaseViewModel
    {
        #region Close Command
        private RelayCommand _closeCommand;
        public ICommand CloseCommand
        {
            // The command is created on first access and cached, and its can-execute check always
            // returns true.
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(() =>
                {
                ViewModelLocator.MainWindowVM.CloseModalWindow(this);
            }, () => true)); }
        }
        #endregion
    }
}
