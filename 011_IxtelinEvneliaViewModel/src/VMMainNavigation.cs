/*
 * Acts as the top-level navigation view model. GetNewPage maps a MainNavigationType to one of
 * several section view models, makes it ActiveVM and records it as the current page. It also sends
 * analytics hits when the user enters or leaves the GameStore section. Section view models are
 * fetched from ViewModelLocator on first use and kept in fields. A LockNavigationMessage received
 * through the messenger sets IsUnlockedUI, and Cleanup removes that subscription. Actual view
 * switching is handed to an action the host supplies through SetNavigateToAction, which NavigateTo
 * then invokes.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.Utilities;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.Community;
using Ixtelin.Evnelia.ViewModel.GameCast;
using Ixtelin.Evnelia.ViewModel.Games;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.Evnelia.ViewModel.Utilities;
using Ixtelin.Evnelia.ViewModel.VR;
using Ixtelin.WPF.Library.MVVM;
using IxtelinCortex.GoogleAnalytics;
using System;
using System.Windows;

namespace Ixtelin.Evnelia.ViewModel
{
    #region VMMainNavigation

    public class VMMainNavigation : BaseNavigationViewModel
    {
        #region Fields

        #region Navigate
        /// <summary>
        /// Supplied by the host and stays null until SetNavigateToAction runs; NavigateTo does
        /// nothing while it is null.
        /// </summary>
        private Action<object> _navigateToAction;

        /// <summary>
        /// Caches for the section view models, filled on first access by the matching properties
        /// below; null means not yet fetched.
        /// </summary>
        private Games.VMGamesNavigation _gamesNavigationVM = null;
        private VMUtilitiesNavigation _utilitiesNavigationVM = null;
        private VMCommunityNavigation _communityNavigationVM = null;
        private VMGameStoreNavigation _gameStoreNavigationVM = null;
        private VMVRNavigation _vrNavigationVM = null;
        private VMGameCastNavigation _gameCastNavigationVM = null;
        #endregion

        #region Properties
        /// <summary>
        /// The <see cref="IsUnlockedUI" /> property's name.
        /// </summary>
        public const string IsUnlockedUIPropertyName = "IsUnlockedUI";
        /// <summary>
        /// Starts true so navigation is usable before any lock message arrives.
        /// </summary>
        private bool _isUnlockedUI = true;

        /// <summary>
        /// The <see cref="IsShowMainNavigation" /> property's name.
        /// </summary>
        public const string IsShowMainNavigationPropertyName = "IsShowMainNavigation";
        private bool _isShowMainNavigation = true;
        /// <summary>
        /// Backing store for CurrentPageID, which raises no change notification.
        /// </summary>
        private MainNavigationType _currentPageID;

        /// <summary>
        /// The <see cref="IsShowGameCastNewMark" /> property's name.
        /// </summary>
        public const string IsShowGameCastNewMarkPropertyName = "IsShowGameCastNewMark";

        private bool _isShowGameCastNewMark;

        #endregion
        #endregion

        #region Ctor

        public VMMainNavigation()  
        {
            // Read from the locator once; later changes in the locator are not picked up.
            ApplicationBarVM = ViewModelLocator.ApplicationBarVM;
            // Subscribes this instance to lock messages; the subscription lasts until Cleanup
            // unregisters it.
            MessengerInstance.Register<LockNavigationMessage>(this, ReceivedLockNavigationMessage);
        }
        #endregion

        #region Functions

        #region Public


        #region Navigate

        /// <summary>
        /// Returns the view model for the requested section after making it ActiveVM and storing
        /// param as both CurrentPage and CurrentPageID.
        /// </summary>
        public IBaseViewModel GetNewPage(MainNavigationType param)
        {

            switch (param)
            {
                case MainNavigationType.Games:
                // Any value not listed, including an undefined enum value, falls back to the Games
                // section.
                default:
                    ActiveVM = GamesNavigationVM;
                    // Only the Games section is given this instance as its parent.
                    GamesNavigationVM.ParentVM = this;
                    break;
                case MainNavigationType.Utilities:
                    ActiveVM = UtilitiesNavigationVM;
                    break;
                case MainNavigationType.Community:
                    ActiveVM = CommunityNavigationVM;
                    break;
                case MainNavigationType.GameStore:
                    ActiveVM = GameStoreNavigationVM;
                    break;
                case MainNavigationType.VR:
                    ActiveVM = VRNavigationVM;
                    break;
                case MainNavigationType.GameCast:
                    ActiveVM = GameCastNavigationVM;
                    break;
                case MainNavigationType.Settings:
                    // Settings is read from the locator on every call rather than cached in a
                    // field.
                    ActiveVM = ViewModelLocator.SettingsNavigationVM;
                    break;
            }

            //goo analytics covers when to open the deals.
            if (!((CurrentPage is MainNavigationType && ((MainNavigationType)CurrentPage) == MainNavigationType.GameStore) ||
                  param != MainNavigationType.GameStore))  
            {
                //when you go from anywhere to the deals, we need to send it once
                SendNavigateToDealsDataToGoogleAnalytics();
            }

            // Both checks read CurrentPage before it is overwritten below, so they compare the
            // previous page with param. The check above reduces to "previous page is not GameStore
            // and param is GameStore". It therefore sends an open hit when GameStore is entered
            // from another page, or at start when CurrentPage is not yet a MainNavigationType.
            // This check sends a close hit when GameStore is left for a different page. Going from
            // GameStore to GameStore sends neither.
            if (CurrentPage is MainNavigationType &&
               ((MainNavigationType)CurrentPage) == MainNavigationType.GameStore
               && param != MainNavigationType.GameStore)
            {
                //when you go from the deals page to anything else, we need to send it once
                SendNavigateFromDealsDataToGoogleAnalytics();
            }


            // Must stay after the analytics checks; updating first would make them compare param
            // with itself, so no hit would ever be sent.
            CurrentPage = param;
            CurrentPageID = param;
            return ActiveVM;
        }
    
        /// <summary>
        /// Fire-and-forget, because GetNewPage does not wait for the hit. Exceptions are caught and
        /// logged here because one escaping an async void method would not reach the caller.
        /// </summary>
        async void SendNavigateToDealsDataToGoogleAnalytics()
        {
            try
            {
                await CortexGAHitsTracker.Instance.SendDealsOpenHitAsync();                
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("VMMainNavigatioin SendNavigateToDealsDataToGoogleAnalytics failed.\r\n{0}", ex), null, true);
            }
        }

        /// <summary>
        /// Same pattern as the open hit, used when leaving GameStore.
        /// </summary>
        async void SendNavigateFromDealsDataToGoogleAnalytics()
        {
            try
            {               
                await CortexGAHitsTracker.Instance.SendDealsCloseHitAsync();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("VMMainNavigatioin SendNavigateFromDealsDataToGoogleAnalytics failed.\r\n{0}", ex), null, true);
            }
        }

        /// <summary>
        /// Replaces any previously stored action; passing null makes NavigateTo a no-op.
        /// </summary>
        public void SetNavigateToAction(Action<object> navigateToAction)
        {
            _navigateToAction = navigateToAction;
        }

        public void NavigateTo(object target)
        {
            if (_navigateToAction != null)
            {
                _navigateToAction.Invoke(target);
            }
        }
        #endregion

        #endregion

        #region Internal

        #region NavigationMessages

        /// <summary>
        /// Only a message whose container has an entry for SystemNavigation.Main changes the lock
        /// state. That entry's value becomes IsUnlockedUI, so true unlocks and false locks.
        /// Messages without that key leave the state unchanged.
        /// </summary>
        void ReceivedLockNavigationMessage(LockNavigationMessage msg)
        {
            if (msg.LockedUIContainer.ContainsKey(SystemNavigation.Main))
            {
                IsUnlockedUI = msg.LockedUIContainer[SystemNavigation.Main];
            }
        }
        #endregion


        #endregion

        #endregion

        #region Override
        public override void Cleanup()
        {
            base.Cleanup();
            // Removes every messenger registration of this instance, including the lock handler
            // added in the constructor.
            MessengerInstance.Unregister(this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Assigned once in the constructor.
        /// </summary>
        public VMApplicationBar ApplicationBarVM { get; private set; }

        /// <summary>
        /// Each section property asks ViewModelLocator only while its field is null. Once it gets a
        /// non-null result, it returns that same instance from then on. A null result is not
        /// cached, so the next access asks the locator again.
        /// </summary>
        public Games.VMGamesNavigation GamesNavigationVM
        {
            get
            {
                if (_gamesNavigationVM == null)
                {
                    _gamesNavigationVM = ViewModelLocator.GamesNavigationVM;
                }
                return _gamesNavigationVM;
            }
        }
        public VMUtilitiesNavigation UtilitiesNavigationVM
        {
            get
            {
                if (_utilitiesNavigationVM == null)
                {
                    _utilitiesNavigationVM = ViewModelLocator.UtilitiesNavigationVM;
                }

                return _utilitiesNavigationVM;
            }
        }
        public VMCommunityNavigation CommunityNavigationVM
        {
            get
            {
                if (_communityNavigationVM == null)
                {
                    _communityNavigationVM = ViewModelLocator.CommunityNavigationVM;
                }
                return _communityNavigationVM;
            }
        }
        public VMGameStoreNavigation GameStoreNavigationVM
        {
            get
            {
                if (_gameStoreNavigationVM == null)
                {
                    _gameStoreNavigationVM = ViewModelLocator.GameStoreNavigationVM;
                }

                return _gameStoreNavigationVM;
            }
        }

        public VMVRNavigation VRNavigationVM
        {
            get
            {
                if (_vrNavigationVM == null)
                {
                    _vrNavigationVM = ViewModelLocator.VRNavigationVM;
                }
                return _vrNavigationVM;
            }
        }

        public VMGameCastNavigation GameCastNavigationVM
        {
            get
            {
                if (_gameCastNavigationVM == null)
                {
                    _gameCastNavigationVM = ViewModelLocator.GameCastNavigationVM;
                }
                return _gameCastNavigationVM;
            }
        }

        /// <summary>
        /// Sets and gets the IsUnlockedUI property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsUnlockedUI
        {
            get
            {
                return _isUnlockedUI;
            }

            set
            {
                // Raises PropertyChanged only on an actual change, so a repeated lock message
                // carrying the same value causes no UI update.
                if (_isUnlockedUI != value)
                {
                    _isUnlockedUI = value;
                    RaisePropertyChanged(IsUnlockedUIPropertyName);
                }
            }
        }

        /// <summary>
        /// Sets and gets the IsShowMainNavigation property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsShowMainNavigation
        {
            get
            {
                return _isShowMainNavigation;
            }

            set
            {
                if (_isShowMainNavigation != value)
                {
                    _isShowMainNavigation = value;
                    
                    RaisePropertyChanged(IsShowMainNavigationPropertyName);
                }
            }
        }


        /// <summary>
        /// Set by GetNewPage along with CurrentPage. Unlike the other properties it does not raise
        /// PropertyChanged, so bindings will not see its changes.
        /// </summary>
        public MainNavigationType CurrentPageID
        {
            get { return _currentPageID; }
            set { _currentPageID = value; }
        }

        /// <summary>
        /// Sets and gets the IsShowGameCastNewMark property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsShowGameCastNewMark
        {
            get
            {
                return _isShowGameCastNewMark;
            }

            set
            {
                // Early return skips the notification when the value is unchanged.
                if (_isShowGameCastNewMark == value)
                {
                    return;
                }

                _isShowGameCastNewMark = value;
                RaisePropertyChanged(IsShowGameCastNewMarkPropertyName);
            }
        }
        #endregion
    }
    #endregion
}
