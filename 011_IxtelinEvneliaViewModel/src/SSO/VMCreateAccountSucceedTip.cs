/*
 * Holds the new account name for the tip shown over the log-in page, and closes its own window
 * through the main window's modal host. VMLogin sets Account before showing it.
 */
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.SSO
{
    /// <summary>
    /// Tells the user over the log-in page that the account was created and can log in now.
    /// </summary>
    public class VMCreateAccountSucceedTip : BaseViewModel
    {
        public const string AccountPropertyName = "Account";

        private string _account;

        public string Account
        {
            get { return _account; }
            set
            {
                if (_account != value)
                {
                    _account = value;
                    RaisePropertyChanged(AccountPropertyName);
                }
            }
        }

        private RelayCommand _closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                // Created on first use; it closes the modal window showing this view model.
                return _closeCommand ?? (_closeCommand = new RelayCommand(() =>
                {
                    ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                }));
            }
        }
    }
}
