/*
 * Runs the WPF application and links its startup, login and shutdown. OnStartup sets up logging
 * and the unhandled-exception handlers, initializes the core services, stores AppConfig in
 * DataRepository, subscribes to login messages on the UI thread, creates the tray icon, picks the
 * licence or login page and may try an automatic login. A login message runs OnLoggedInAsync,
 * which sets the per-user account, counts the run, loads UserConfig and UserProfile into
 * DataRepository, switches to the main navigation and starts five services that each fail on their
 * own. Quit is guarded by IsExiting and stops the services before Shutdown, and OnExit then frees
 * the tray icon and the native modules. The class also serves ISettings from an in-memory
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.ActivationInfoService;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.ClientManager;
using Ixtelin.Evnelia.Services.Commons;
using Ixtelin.Evnelia.Services.DataTracking;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Services.Utilities;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Evnelia.View.Main;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.Main;
using Ixtelin.Storage;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Messaging;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Forms = System.Windows.Forms;

namespace Ixtelin.Evnelia.GUI
{
    /// <summary>
    /// The program's start: reads the application config, shows the main window at the licence agreement or the
    /// log-in, and once a user is logged in fills the per-user data and starts the services nothing else starts.
    /// On exit it stops them.
    /// </summary>
    public partial class App : Application, ISettings, IApp
    {
        /// <summary>
        /// The argument of the start with Windows (UtilityHelper.StartWithWindows): start in the system tray when
        /// AppConfig.MinimizeToSystemTray is set.
        /// </summary>
        private const string AutorunArgument = "-autorun";

        /// <summary>
        /// Backs the ISettings indexer with ordinal, case-sensitive keys; nothing is kept between
        /// runs.
        /// </summary>
        private readonly Dictionary<string, object> _settings = new Dictionary<string, object>();
        /// <summary>
        /// Created in CreateNotifyIcon and disposed in OnExit, which takes the icon out of the
        /// tray.
        /// </summary>
        private Forms.NotifyIcon _notifyIcon;
        /// <summary>
        /// Created on the first right click and reused on later clicks.
        /// </summary>
        private SystemTrayWindow _systemTrayWindow;
        /// <summary>
        /// Set once and never reset, so only the first dispatcher exception opens the report
        /// window; later ones are only logged.
        /// </summary>
        private bool _isShowingException;

        /// <summary>
        /// The cast throws InvalidCastException if the running Application is not this App.
        /// </summary>
        public static new App Current
        {
            get { return (App)Application.Current; }
        }

        /// <summary>
        /// Set by Quit before it awaits anything; MainWindow.OnClosing cancels a close while this
        /// is false.
        /// </summary>
        public bool IsExiting { get; private set; }

        #region ISettings

        /// <summary>
        /// Settings the program keeps while it runs (ApplicationSettings).
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                // An absent key and a stored null both read as null.
                return _settings.TryGetValue(propertyName, out value) ? value : null;
            }
            set { _settings[propertyName] = value; }
        }

        public void Save()
        {
            // The values live as long as the program runs; nothing reads them across runs.
        }

        #endregion

        #region IApp

        public LanguageType CurrentLanguageType
        {
            get
            {
                // UserConfig is stored only after a login, so before that the default LanguageType
                // is returned.
                var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
                return userConfig != null ? userConfig.Language : default(LanguageType);
            }
        }

        #endregion

        #region Start

        /// <summary>
        /// async void: an exception from this method goes to the dispatcher's handler, which is why
        /// the handlers are registered before the first service is initialized.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Logging is configured first so that any later failure in startup reaches the log
            // file.
            ConfigureLogging();

            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            AppCoreService.Default.Init();
            GameSaveSyncService.InstallDatabases();
            Chromium.InitCef();
            LoadAvatar();

            // A missing or unreadable config falls back to defaults; AppVersion is rewritten from
            // the entry assembly on every start.
            AppConfig appConfig = await ConfigService.ReadAppConfigAsync() ?? new AppConfig();
            appConfig.AppVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            // Stored before the first await that can lead to a login, because OnLoggedInAsync
            // casts this entry without a null check.
            DataRepository.Default["AppConfig"] = appConfig;

            // Registered before the auto-login below so that its login message is not missed;
            // BeginInvoke runs the handler on the UI thread whichever thread sends the message.
            Messenger.Default.Register<UserLoginStateChangeMessage>(this, AccountService.UserLoginStateChangeMessageToken,
                msg => Dispatcher.BeginInvoke(new Action(() => ReceivedUserLoginStateChangeMessage(msg))));

            CreateNotifyIcon();

            // The licence agreement comes first until a user has once logged in (AppRunTimes counts those starts).
            VMSignUpOrLogin signUpOrLoginVM = ViewModelLocator.SignUpOrLoginVM;
            // AppRunTimes grows only in OnLoggedInAsync. On a first run it is 0 and the licence
            // page shows; after one login it is 1 and the login page shows.
            signUpOrLoginVM.ActiveVM = appConfig.AppRunTimes == 0
                ? (IBaseViewModel)ViewModelLocator.LicenseAgreementVM
                : ViewModelLocator.LoginVM;
            ViewModelLocator.MainWindowVM.ActiveVM = signUpOrLoginVM;

            MainWindow = new MainWindow();
            // Matched without regard to case, so "-AUTORUN" counts as well.
            bool isAutorun = e.Args.Any(p => string.Equals(p, AutorunArgument, StringComparison.OrdinalIgnoreCase));
            // The window stays hidden only when both conditions hold; a left click on the tray
            // icon shows it later.
            if (!(isAutorun && appConfig.MinimizeToSystemTray))
            {
                MainWindow.Show();
            }

            // Skipped on a first run even if AutoSignIn is set, so the licence page stays in
            // front.
            if (appConfig.AutoSignIn && appConfig.AppRunTimes > 0)
            {
                // A successful log-in sends UserLoginStateChangeMessage, which goes on below.
                await ServiceLocator.AccountService.TryAutoLoginAsync();
            }
        }

        /// <summary>
        /// The program's log (Log4netLogger, PrintLog) goes to ConstantResource.LoggingFilePath, which the crash and
        /// feedback reports attach and "view log" opens; the file is locked only while written so they can read it.
        /// </summary>
        private static void ConfigureLogging()
        {
            // %-5level left-aligns the level in five characters, so "INFO" is padded with one
            // space and "ERROR" needs none.
            var layout = new PatternLayout("%date [%thread] %-5level %message%newline");
            layout.ActivateOptions();
            // AppendToFile keeps the lines of earlier runs; MinimalLock opens the file only for
            // each write.
            var appender = new FileAppender
            {
                File = ConstantResource.LoggingFilePath,
                AppendToFile = true,
                LockingModel = new FileAppender.MinimalLock(),
                Layout = layout
            };
            appender.ActivateOptions();
            // Attaches this appender to the root logger, so every logger writes to the file.
            BasicConfigurator.Configure(appender);
        }

        private void LoadAvatar()
        {
            string path = ConstantResource.DefaultAvatarPath;
            // Resources["avatar"] is set only when the file exists.
            if (File.Exists(path))
            {
                Resources["avatar"] = new BitmapImage(new Uri(path, UriKind.Absolute));
            }
        }

        private void CreateNotifyIcon()
        {
            _notifyIcon = new Forms.NotifyIcon
            {
                Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location),
                Visible = true
            };
            // A left click shows the main window; a right click shows the tray menu window.
            _notifyIcon.MouseClick += (s, e) =>
            {
                if (e.Button == Forms.MouseButtons.Left)
                {
                    AppCommands.Show.Execute(null, MainWindow);
                }
                else if (e.Button == Forms.MouseButtons.Right)
                {
                    if (_systemTrayWindow == null)
                    {
                        _systemTrayWindow = new SystemTrayWindow();
                    }
                    _systemTrayWindow.Show();
                    _systemTrayWindow.Activate();
                }
            };
        }

        /// <summary>
        /// Any failure is logged here, so a failed login step never reaches the dispatcher
        /// exception handler.
        /// </summary>
        private async void ReceivedUserLoginStateChangeMessage(UserLoginStateChangeMessage msg)
        {
            try
            {
                if (msg.IsLogin)
                {
                    await OnLoggedInAsync();
                }
                else
                {
                    await OnLoggedOutAsync();
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[App] UserLoginStateChange failed.\r\n{0}", ex), null, true);
            }
        }

        private async Task OnLoggedInAsync()
        {
            IxtelinUser user = MainStorage.Instance.CurrentUser;
            // With no current user nothing changes and the login page stays.
            if (user == null)
            {
                return;
            }

            // Per-user paths (UserConfig, UserProfile, game saves...) contain the account.
            ConstantResource.CurrentUserAccount = user.EMailAddress;

            // AppConfig was stored in OnStartup before any login could happen.
            var appConfig = (AppConfig)DataRepository.Default["AppConfig"];
            appConfig.UserAccount = user.EMailAddress;
            // Saved at once, so the next start skips the licence page even if a later step fails.
            appConfig.AppRunTimes++;
            await ConfigService.SaveAppConfigAsync(appConfig);

            // Reads the per-user file, which is why CurrentUserAccount has to be set above before
            // this line.
            var userConfig = await ConfigService.ReadUserConfigAsync() ?? new UserConfig();
            DataRepository.Default["UserConfig"] = userConfig;
            PlaySoundService.EnableSound = userConfig.EnableSound;
            // Offline users get the saved profile and online users get the server's; a null from
            // either becomes an empty profile.
            UserProfile userProfile = user.OfflineMode
                ? await ConfigService.ReadUserProfileAsync()
                : await ServiceLocator.AccountService.GetUserInfoAsync();
            DataRepository.Default["UserProfile"] = userProfile ?? new UserProfile();

            // These view models are published under fixed keys for code that looks them up in
            // DataRepository.
            DataRepository.Default["AppBarVM"] = ViewModelLocator.ApplicationBarVM;
            DataRepository.Default["GameBoxVM"] = ViewModelLocator.GameBoxVM;
            DataRepository.Default["SaveGamesVM"] = ViewModelLocator.SaveGamesVM;
            DataRepository.Default["ShareIndicatorGroupVM"] = ViewModelLocator.ShareIndicatorGroupVM;

            // The page switches before the services start, so a slow or failing service never
            // holds back the UI.
            ViewModelLocator.MainWindowVM.ActiveVM = ViewModelLocator.MainNavigationVM;
            if (userConfig.IsOpenSuspensionWindow)
            {
                ViewModelLocator.MainWindowVM.ShowSuspensionWindow();
            }

            SweepstakeService.Default.Init(user.ServerID, Dispatcher);
            // Not awaited: each service starts and fails on its own through RunService.
            StartServices(user);
        }

        private async Task OnLoggedOutAsync()
        {
            // A logout always returns to the login page, never the licence page.
            ViewModelLocator.SignUpOrLoginVM.ActiveVM = ViewModelLocator.LoginVM;
            ViewModelLocator.MainWindowVM.ActiveVM = ViewModelLocator.SignUpOrLoginVM;

            SweepstakeService.Default.Reset();
            await DCSService.Stop();
            await ClientManagerService.Default.StopListenAsync();
        }

        private void StartServices(IxtelinUser user)
        {
            // The lifecycle module gets IsPro only after Verify has finished, and if the module is
            // null no startup is reported.
            RunService("Activation and big data", async () =>
            {
                var activationService = new ActivationService(user.EMailAddress);
                await activationService.Verify();

                DCSService.Initlize(user.ServerID, user.ServerToken);
                DCSService.Start();
                var lifecycle = DCSService.GetDetectModule<IApplicationLifecycleDetectModule>();
                if (lifecycle != null)
                {
                    lifecycle.Startup(activationService.GetActivationInfo().IsPro);
                }
            });
            RunService("Heartbeat", () =>
            {
                DataTrackingService.Default.SendHeartbeatImmediately();
                // Synchronous work is wrapped in a completed task so that RunService handles it
                // like the async services; a throw still happens inside RunService's try.
                return Task.FromResult<object>(null);
            });
            RunService("Client manager", async () =>
            {
                await ClientManagerService.Default.InitAsync(user.EMailAddress);
                await ClientManagerService.Default.StartListenAsync();
            });
            RunService("FPS counter", () =>
            {
                // The game hook, then the user's saved FPS settings (VMFps applies them again when they change).
                FPSController.HookInit();
                FPSController.SetHook(1);
                ViewModelLocator.FpsVM.ApplySettings();
                return Task.FromResult<object>(null);
            });
            RunService("Update check", async () =>
            {
                if (await IxtelinUpdateService.Instance.CheckHasUpdateAsync())
                {
                    ShowUpdateNotification();
                }
            });
        }

        /// <summary>
        /// Fire and forget: control returns to StartServices at the first await that does not
        /// complete at once, and a failure is logged with the service name and never rethrown.
        /// </summary>
        private static async void RunService(string name, Func<Task> start)
        {
            try
            {
                await start();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[App] {0} failed to start.\r\n{1}", name, ex), null, true);
            }
        }

        /// <summary>
        /// The toast of a new version, once per version (the toast stores the version it offered in UserConfig).
        /// </summary>
        private void ShowUpdateNotification()
        {
            var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            string version = IxtelinUpdateService.Instance.NewVersion;
            // The toast is skipped when this version was already offered; with no UserConfig it
            // always shows.
            if (userConfig != null && userConfig.LatestCortexUpdateNotificationVersion == version)
            {
                return;
            }

            var notificationVM = new VMCortexUpdateNotification();
            var window = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                SizeToContent = SizeToContent.WidthAndHeight,
                Content = new CortexUpdateTipView { DataContext = notificationVM }
            };
            // Closing the view model closes the window through the dispatcher.
            notificationVM.Closed += (s, e) => window.Dispatcher.BeginInvoke(new Action(window.Close));
            // Positioned on Loaded, because ActualWidth and ActualHeight are known only after
            // SizeToContent layout; a work area whose right edge is 1920 and a 300-wide toast give
            // Left = 1620, the bottom-right corner.
            window.Loaded += (s, e) =>
            {
                Rect workArea = SystemParameters.WorkArea;
                window.Left = workArea.Right - window.ActualWidth;
                window.Top = workArea.Bottom - window.ActualHeight;
            };
            window.Show();
        }

        #endregion

        #region Exit

        /// <summary>
        /// Quits the program: records the quit, stops the services, then shuts down.
        /// </summary>
        public async void Quit()
        {
            // A second Quit, such as from the window's close button while services stop, returns
            // here.
            if (IsExiting)
            {
                return;
            }
            IsExiting = true;

            try
            {
                // The quit is reported before DCSService.Stop.
                var lifecycle = DCSService.GetDetectModule<IApplicationLifecycleDetectModule>();
                if (lifecycle != null)
                {
                    lifecycle.QuitViaMainUI();
                }
                await DCSService.Stop();
                await ClientManagerService.Default.DisposeAsync();
            }
            catch (Exception ex)
            {
                // Shutdown still runs after a failure, so the program always exits.
                UtilityHelper.PrintLog(string.Format("[App] stopping the services failed.\r\n{0}", ex), null, true);
            }

            // Closes the main window, which OnClosing lets through because IsExiting is set, and
            // then OnExit runs.
            Shutdown();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Null if startup failed before CreateNotifyIcon ran.
            if (_notifyIcon != null)
            {
                _notifyIcon.Dispose();
            }
            ConfigService.ReleaseResources();
            // Frees the native modules of the services the kernel made.
            KernelLoader.Kernel.Dispose();
            AppCoreService.Default.Release();
            // CEF, initialized in OnStartup, is shut down last of the resources here.
            Chromium.ShutdownCef();

            base.OnExit(e);
        }

        #endregion

        #region Unhandled exceptions

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the process alive long enough to show the report
            // and quit in order.
            e.Handled = true;
            UtilityHelper.PrintLog(string.Format("[App] unhandled exception.\r\n{0}", e.Exception), null, true);
            if (_isShowingException)
            {
                return;
            }
            _isShowingException = true;

            try
            {
                // The crash report window (VMExceptionHandle logs the exception and sends the feedback).
                VMExceptionHandle exceptionHandleVM = ViewModelLocator.ExceptionHandleVM;
                var window = new ExceptionHandleWindow { DataContext = exceptionHandleVM };
                exceptionHandleVM.WindowUI = window;
                exceptionHandleVM.AppException = e.Exception;
                // Blocks until the report window closes; Quit follows whether the window showed or
                // failed.
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[App] the exception window failed.\r\n{0}", ex), null, true);
            }
            Quit();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This event cannot keep the process alive; it only logs.
            UtilityHelper.PrintLog(string.Format("[App] unhandled exception.\r\n{0}", e.ExceptionObject), null, true);
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            UtilityHelper.PrintLog(string.Format("[App] unobserved task exception.\r\n{0}", e.Exception), null, true);
            // Marking the exception observed keeps the runtime's unobserved-exception policy from
            // applying to it.
            e.SetObserved();
        }

        #endregion
    }
}
