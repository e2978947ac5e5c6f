using Ninject.Modules;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.Exceptions;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.Evnelia.ViewModel.Community;
using Ixtelin.Evnelia.ViewModel.Games;
using Ixtelin.Evnelia.ViewModel.GameCast;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.Evnelia.ViewModel.SSO;
using Ixtelin.Evnelia.ViewModel.Settings;
using Ixtelin.Evnelia.ViewModel.Utilities;
using Ixtelin.Evnelia.ViewModel.VR;

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// The bindings of <see cref="KernelLoader"/>: the services the view models ask the kernel for, and the view models
    /// the program keeps one of (the shell, the navigation pages and the ones other pages hand on).
    /// Every other view model binds itself and is new on each request.
    /// </summary>
    public class IxtelinEvneliaModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IExceptionService>().To<ExceptionService>().InSingletonScope();
            Bind<IAccountService>().To<AccountService>().InSingletonScope();
            // A new client per request: each caller cancels its own requests (VMComments takes one to load, one to submit).
            Bind<IGameStoreClientEx>().To<GameStoreClientEx>();

            // One service per native module; FreeModule when the kernel is disposed on exit.
            Bind<IGameBoostService>().To<GameBoostService>().InSingletonScope().OnDeactivation(s => s.FreeModule());
            Bind<IProcessMonitorService>().To<ProcessMonitorService>().InSingletonScope().OnDeactivation(s => s.FreeModule());
            Bind<IDefragService>().To<DefragService>().InSingletonScope().OnDeactivation(s => s.FreeModule());
            Bind<IDiagnoseService>().To<DiagnoseService>().InSingletonScope().OnDeactivation(s => s.FreeModule());
            Bind<IDriverService>().To<DriverService>().InSingletonScope().OnDeactivation(s => s.FreeModule());
            Bind<ITweakService>().To<TweakService>().InSingletonScope().OnDeactivation(s => s.FreeModule());

            // Shell
            Bind<VMMainWindow>().ToSelf().InSingletonScope();
            Bind<VMApplicationBar>().ToSelf().InSingletonScope();
            Bind<VMSignUpOrLogin>().ToSelf().InSingletonScope();
            Bind<VMLogin>().ToSelf().InSingletonScope();
            Bind<VMProgressView>().ToSelf().InSingletonScope();
            Bind<VMSystemTrayWindow>().ToSelf().InSingletonScope();

            // Navigation
            Bind<VMMainNavigation>().ToSelf().InSingletonScope();
            Bind<VMGamesNavigation>().ToSelf().InSingletonScope();
            Bind<VMUtilitiesNavigation>().ToSelf().InSingletonScope();
            Bind<VMCommunityNavigation>().ToSelf().InSingletonScope();
            Bind<VMGameStoreNavigation>().ToSelf().InSingletonScope();
            Bind<VMVRNavigation>().ToSelf().InSingletonScope();
            Bind<VMGameCastNavigation>().ToSelf().InSingletonScope();
            Bind<VMSettingsNavigation>().ToSelf().InSingletonScope();

            // Kept in DataRepository by the start and taken from ViewModelLocator where it is not there yet
            Bind<VMGameBox>().ToSelf().InSingletonScope();
            Bind<VMSaveGames>().ToSelf().InSingletonScope();
            Bind<VMShareIndicatorGroup>().ToSelf().InSingletonScope();

            // Utilities pages that listen to the shared system-tool services: one each, so a page shown again adds no handler
            Bind<VMDefrag>().ToSelf().InSingletonScope();
            Bind<VMDiagnose>().ToSelf().InSingletonScope();
            Bind<VMDrivers>().ToSelf().InSingletonScope();

            // One state that several view models and views share: the balloon tip that VMGameBox fills and its views show,
            // the wishlist settings that the settings page, the wishlist and the subscriptions change
            Bind<VMRestoreProgressBalloonTip>().ToSelf().InSingletonScope();
            Bind<VMThirdpartWishlistSync>().ToSelf().InSingletonScope();
        }
    }
}
