using Ixtelin.Evnelia.Model.Device;
using Ixtelin.Evnelia.Model.GameInstall;
using Ixtelin.Evnelia.Model.GameLibrary;
using Ixtelin.Evnelia.Services.Boost;
using Ixtelin.Evnelia.Services.Defrag;
using Ixtelin.Evnelia.Services.Device.Adapters;
using Ixtelin.Evnelia.Services.Device.Driver;
using Ixtelin.Evnelia.Services.FPS;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.GameStore.Factory;
using Ixtelin.Evnelia.Services.GameStore.GameLibrary;
using Ixtelin.Evnelia.Services.GameStore.Interfaces;
using Ixtelin.Evnelia.Services.GameStore.News;
using Ixtelin.Evnelia.Services.GameStore.Sessions;
using Ixtelin.Evnelia.Services.ISP;
using Ixtelin.Evnelia.Services.Optimize;
using Ixtelin.Evnelia.Services.Scanner;
using Ixtelin.Evnelia.Services.SaveGames;
using Ixtelin.Evnelia.Services.Settings;
using Ixtelin.Evnelia.Services.Stats;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.Auto;
using Ixtelin.Evnelia.ViewModel.Auto;
using Ixtelin.Evnelia.ViewModel.FPSCounter;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.Evnelia.ViewModel.GameStore.GameLibrary;
using Ixtelin.Evnelia.ViewModel.Optimize;
using Ixtelin.Evnelia.ViewModel.SaveGames;
using Ixtelin.Evnelia.ViewModel.Scanner;
using Ixtelin.Evnelia.ViewModel.Settings;
using Ixtelin.Evnelia.ViewModel.Stats;
using Ixtelin.Evnelia.ViewModel.Tweaker;
using Ixtelin.LaunchAndCache.ViewModel;
using SettingsService = Ixtelin.Evnelia.Services.System.SettingsService;
using Ixtelin.Evnelia.ViewModel.Boost;
using Ixtelin.Evnelia.ViewModel.Defrag;
using Ixtelin.Evnelia.ViewModel.Diagnose;
using Ixtelin.Evnelia.ViewModel.Drivers;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.ViewModel.SSO;
using Ixtelin.Evnelia.Services.BoostV2;
using Ixtelin.Evnelia.Services.Json;
using Ixtelin.Evnelia.Services.PlayerLevel;
using Ixtelin.Evnelia.ViewModel.PlayerLevel;
using LibraryBuilderServiceEx = Ixtelin.Evnelia.Services.GameStore.GameLibrary.LibraryBuilder.LibraryBuilderServiceEx;
using Ixtelin.Evnelia.Model.GameScan;
using Ixtelin.Evnelia.Services.Cloud;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.ViewModel.Community;
using Ixtelin.Evnelia.ViewModel.GameInstall;
using Ixtelin.Evnelia.ViewModel.GameSchedule;
using Ixtelin.Evnelia.ViewModel.DeviceConfig;
using Ixtelin.Evnelia.ViewModel.ImageTransition;
using Ixtelin.Evnelia.Services.Layout;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.System.Session;
using Ixtelin.Evnelia.ViewModel.Utilities;

namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    public class VMUtilitiesNavigation : BaseNavigationViewModel
    {
        private IUtilitiesView _view;


        #region IsUnlockedUI

        public const string IsUnlockedUIPropertyName = "IsUnlockedUI";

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

        private UtilitiesNavigationType _currentPageID;

        public UtilitiesNavigationType CurrentPageID
        {
            get { return _currentPageID; }
            set { _currentPageID = value; }
        }

        public VMUtilitiesNavigation()
        {
            Index = (int) SystemNavigation.Utilities;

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
                default:
                case UtilitiesNavigationType.Boost:
                    ActiveVM = ViewModelLocator.BoostVM;
                    break;

                case UtilitiesNavigationType.Diagnose:
                    ActiveVM = ViewModelLocator.DiagnoseVM;
                    break;

                case UtilitiesNavigationType.Tweaks:
                    ActiveVM = ViewModelLocator.TweakVM;
                    break;

                case UtilitiesNavigationType.Defrag:
                    ActiveVM = ViewModelLocator.DefragVM;
                    ViewModelLocator.BoostVM.ParentVM = this;
                    break;

                case UtilitiesNavigationType.Drivers:
                    ActiveVM = ViewModelLocator.DriversVM;
                    break;

                case UtilitiesNavigationType.FPSCounter:
                    ActiveVM = ViewModelLocator.FpsVM;
                    break;
                case UtilitiesNavigationType.SaveGames:
                    {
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
            if (msg.LockedUIContainer.ContainsKey(SystemNavigation.Utilities))
            {
                IsUnlockedUI = msg.LockedUIContainer[SystemNavigation.Utilities];
            }
        }

        private void ViewNavigateTo(UtilitiesNavigationType page)
        {
            _view?.NavigateTo(page);
        }
    }
}
