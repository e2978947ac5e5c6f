/*
 * Backs a tutorial modal window whose only action is a cached command that closes this instance
 * through the main window view model.
 */
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    public class VMTutorial : BaseViewModel
    {
        #region (-----* Close Command *-----)
        RelayCommand _closeAdCommand;
        public ICommand CloseAdCommand
        {
            get
            {
                // Built once on first read and reused; no can-execute predicate is passed, so the
                // command's own default decides when it can run.
                return _closeAdCommand ?? (_closeAdCommand = new RelayCommand(() =>
                {
                    ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                }));
            }
        }
        #endregion
    }
}
