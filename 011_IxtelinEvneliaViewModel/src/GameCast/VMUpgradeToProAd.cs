/*
 * Backs the upgrade-to-Pro advertisement dialog with two lazily built, cached commands. One simply
 * closes the dialog. The other closes it and opens the purchase dialog, so the user moves straight
 * from the advert to entering a key.
 */
using System.Windows.Input;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    public class VMUpgradeToProAd : BaseViewModel
    {
        #region Close Command
        RelayCommand _closeAdCommand;
        public ICommand CloseAdCommand
        {
            get
            {
                return _closeAdCommand ?? (_closeAdCommand = new RelayCommand(() =>
                {
                    ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                }));
            }
        }
        #endregion

        #region Upgrade to Pro Command
        RelayCommand _upgradeCommand;
        public ICommand UpgradeCommand
        {
            get
            {
                return _upgradeCommand ?? (_upgradeCommand = new RelayCommand(() =>
                {
                    // Closes this dialog before showing the purchase view model from the locator,
                    // so the two modals are not open together; what the true argument means is up
                    // to ShowModalWindow.
                    ViewModelLocator.MainWindowVM.CloseModalWindow(this);
                    ViewModelLocator.MainWindowVM.ShowModalWindow(ViewModelLocator.GameCastUpgradeToProBuyVM, true);
                }));
            }
        }
        #endregion
    }
}
