using Ixtelin.Evnelia.Model.System;
using Ixtelin.WPF.Library.MVVM;

namespace Ixtelin.Evnelia.ViewModel.Settings
{
    /// <summary>
    /// The settings section: its pages (SettingNavigationType) and the one shown.
    /// </summary>
    public class VMSettingsNavigation : BaseNavigationViewModel
    {
        private SettingNavigationType _currentPageID = SettingNavigationType.None;

        public SettingNavigationType CurrentPageID
        {
            get { return _currentPageID; }
            set { _currentPageID = value; }
        }

        public VMSettingsNavigation()
        {
            Index = (int)SystemNavigation.Setting;
        }

        public IBaseViewModel GetNewPage(SettingNavigationType param)
        {
            // The page asked for again (Edit Profile while Profile is shown) is not left: it stays, uncleaned.
            if (param == CurrentPageID && ActiveVM != null)
            {
                return ActiveVM;
            }

            // The page left behind keeps its changes in Cleanup (VMProfile uploads the edited profile there).
            var oldPage = ActiveVM as BaseViewModel;
            if (oldPage != null)
            {
                oldPage.Cleanup();
            }

            switch (param)
            {
                default:
                case SettingNavigationType.General:
                    ActiveVM = ViewModelLocator.GeneralVM;
                    break;
                case SettingNavigationType.GameLogins:
                    ActiveVM = ViewModelLocator.ClientManagerVM;
                    break;
                case SettingNavigationType.Wishlist:
                    ActiveVM = ViewModelLocator.GameStoreThirdpartWishlistSyncVM;
                    break;
                case SettingNavigationType.Accounts:
                    ActiveVM = ViewModelLocator.AccountsVM;
                    break;
                case SettingNavigationType.Profile:
                    ActiveVM = ViewModelLocator.ProfileVM;
                    break;
                case SettingNavigationType.Feedback:
                    ActiveVM = ViewModelLocator.SubmitFeedbackVM;
                    break;
                case SettingNavigationType.About:
                    ActiveVM = ViewModelLocator.AboutVM;
                    break;
            }

            CurrentPage = param;
            CurrentPageID = param;
            return ActiveVM;
        }
    }
}
