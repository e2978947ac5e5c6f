/*
 * Navigation view model for the utilities section. GetNewPage maps a UtilitiesNavigationType to a
 * page view model from the locator, makes it ActiveVM and records it as the current page.
 * NavigateTo only forwards the request to the view that ViewLoaded attached and ViewUnloaded
 * cleared. The constructor claims the Utilities navigation index and subscribes to
 * LockNavigationMessage to keep IsUnlockedUI in step; Cleanup removes that subscription.
 */
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.Evnelia.ViewModel.Settings;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.ViewModel.SSO;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.ViewModel.Community;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.ViewModel.Utilities;

namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    public class VMUtilitiesNavigation : BaseNavigationViewModel
    {
        private IUtilitiesView _view;


        #region IsUnlockedUI

        public const string IsUnlockedUIPropertyName = "IsUnlockedUI";

        /// <summary>
        /// Starts unlocked and changes only through lock messages that carry an entry for
        /// Utilities.
        /// </summary>
        private bool _isUnlockedUI = true;

        public bool IsUnlockedUI
        {
            get { return _isUnlockedUI; }
            set
            {
                if (_isUnlockedUI != value)
                {
                    _isUnlockedUI = value;
                    RaisePropertyChanged(IsUnlockedUIPropertyName);
                }
            }
        }

        #endregion

        /// <summary>
        /// Set together with CurrentPage in GetNewPage; its setter raises no change notification.
        /// </summary>
        private UtilitiesNavigationType _currentPageID;

        public UtilitiesNavigationType CurrentPageID
        {
            get { return _currentPageID; }
            set { _currentPageID = value; }
        }

        public VMUtilitiesNavigation()
        {
            Index = (int) SystemNavigation.Utilities;

            // The registration stays in place until Cleanup unregisters this instance.
            MessengerInstance.Register<Ixtelin.Evnelia.Model.System.LockNavigationMessage>(this, ReceivedLockNavigationMessage);
        }

        public void NavigateTo(UtilitiesNavigationType page)
        {
            ViewNavigateTo(page);
        }

        public void ViewLoaded(IUtilitiesView view)
        {
            _view = view;
        }

        public void ViewUnloaded()
        {
            _view = null;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            MessengerInstance.Unregister(this);
        }

        public IBaseViewModel GetNewPage(UtilitiesNavigationType param)
        {
            switch (param)
            {
                // Any value not listed falls through to Boost, so GetNewPage always returns a
                // page.
                default:
                case UtilitiesNavigationType.Boost:
                    ActiveVM = ViewModelLocator.BoostVM;
                    break;

                case UtilitiesNavigationType.Diagnose:
                    ActiveVM = ViewModelLocator.DiagnoseVM;
                    break;

                case UtilitiesNavigationType.Tweak:
                    ActiveVM = ViewModelLocator.TweakVM;
                    break;

                case UtilitiesNavigationType.Defrag:
                    ActiveVM = ViewModelLocator.DefragVM;
                    // Only the defrag page gets this navigation view model as its parent.
                    ActiveVM.ParentVM = this;
                    break;

                case UtilitiesNavigationType.Drivers:
                    ActiveVM = ViewModelLocator.DriversVM;
                    break;

                case UtilitiesNavigationType.FPS:
                    ActiveVM = ViewModelLocator.FpsVM;
                    break;
                case UtilitiesNavigationType.SaveGames:
                    {
                        // Prefers a VMSaveGames stored in the data repository under SaveGamesVM;
                        // the locator's instance is used only when that entry is not a
                        // VMSaveGames.
                        if (DataRepository.Default["SaveGamesVM"] is VMSaveGames vm)
                            ActiveVM = vm;
                        else
                            ActiveVM = ViewModelLocator.SaveGamesVM;
                        break;
                    }
            }


            CurrentPage = param;
            CurrentPageID = param;
            return ActiveVM;
        }

        private void ReceivedLockNavigationMessage(LockNavigationMessage msg)
        {
            // Sections absent from the message are left unchanged; a message mapping only
            // Utilities to false sets IsUnlockedUI to false.
            if (msg.LockedUIContainer.ContainsKey(SystemNavigation.Utilities))
            {
                IsUnlockedUI = msg.LockedUIContainer[SystemNavigation.Utilities];
            }
        }

        private void ViewNavigateTo(UtilitiesNavigationType page)
        {
            // With no view attached, the null-conditional call drops the request without error.
            _view?.NavigateTo(page);
        }
    }
}
