/*
 * Backs the settings "About" page: it shows the running version, whether the network is up, the
 * Pro licence status and the chosen UI language, and it runs the commands that check for updates
 * and open external documents. The constructor reads shared objects from DataRepository,
 * subscribes to network-change messages and to the activation service's Pro-status event, and
 * loads the licence status once. Later status changes arrive through that event and go back
 * through GetActivationInfo. Changing LanguageType writes the shared UserConfig, broadcasts the
 * new language, saves the config and reports the language to the store client.
 */
using System;
using System.Reflection;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.ActivationInfoService;
using Ixtelin.Evnelia.Services.Core;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.System;
using System.Diagnostics;
using LanguageType = Ixtelin.Evnelia.Model.System.LanguageType;
using LanguageKind = Ixtelin.Evnelia.Model.System.LanguageType;

namespace Ixtelin.Evnelia.ViewModel.Settings
{
    /// <summary>
    /// View model for the About settings page; all bindable properties raise change notifications
    /// only when the new value differs from the stored one.
    /// </summary>
    public class VMAbout : BaseViewModel
    {
        /// <summary>
        /// Set while an update check is running; CanCheckUpdate reads it so the command is disabled
        /// during a check.
        /// </summary>
        private bool _isCheckingUpdate;

        /// <summary>
        /// Created in the constructor; supplies the licence snapshot and raises OnProStatusChanged.
        /// </summary>
        IActivationInfoService activationService;
        public const string VersionPropertyName = "Version";
        private string _version;
        public string Version
        {
            get { return _version; }

            set
            {
                if (_version != value)
                {
                    _version = value;
                    RaisePropertyChanged(VersionPropertyName);
                }
            }
        }

        public const string NetworkIsAvailablePropertyName = "NetworkIsAvailable";
        private bool _networkIsAvailable;
        public bool NetworkIsAvailable
        {
            get { return _networkIsAvailable; }

            set
            {
                if (_networkIsAvailable != value)
                {
                    _networkIsAvailable = value;
                    RaisePropertyChanged(NetworkIsAvailablePropertyName);
                }
            }
        }

        public const string LanguageTypePropertyName = "LanguageType";
        private int _languageType;
        /// <summary>
        /// The language as the integer value of the LanguageType enum, which suits index-based
        /// bindings; the setter casts it back to the enum.
        /// </summary>
        public int LanguageType
        {
            get { return _languageType; }

            set
            {
                if (_languageType != value)
                {
                    _languageType = value;
                    RaisePropertyChanged(LanguageTypePropertyName);
                    // The "UserConfig" entry in DataRepository is shared with the rest of the app,
                    // so this change is visible to every other holder of that object.
                    var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
                    userConfig.Language = (LanguageKind) value;
                    // Broadcasts the new language so other view models registered for
                    // NotificationMessage<LanguageType> can update.
                    MessengerInstance.Send(new NotificationMessage<LanguageKind>(userConfig.Language));
                    // The save is started but not awaited, so the setter returns before the file
                    // is written.
                    ConfigService.SaveUserConfigAsync(userConfig);
                    // Runs last, after the language is stored in the config and broadcast to the
                    // rest of the app.
                    PutLanguageType();
                }
            }
        }

        private bool isPro;
        public bool IsPro
        {
            get { return isPro; }
            set
            {
                if (isPro != value)
                {
                    isPro = value;
                    RaisePropertyChanged("IsPro");
                }
            }
        }

        private bool isProSuspended;
        public bool IsProSuspended
        {
            get { return isProSuspended; }
            set
            {
                if (isProSuspended != value)
                {
                    isProSuspended = value;
                    RaisePropertyChanged("IsProSuspended");
                }
            }
        }

        private int proPeriod;
        public int ProPeriod
        {
            get { return proPeriod; }
            set
            {
                if (proPeriod != value)
                {
                    proPeriod = value;
                    RaisePropertyChanged("ProPeriod");
                }
            }
        }

        private DateTime expiredDate;
        public DateTime ExpiredDate
        {
            get { return expiredDate; }
            set
            {
                if (expiredDate != value)
                {
                    expiredDate = value;
                    // Only the formatted property is notified, so views bound to ExpiredDateStr
                    // pick up the new date.
                    RaisePropertyChanged("ExpiredDateStr");
                }
            }
        }

        /// <summary>
        /// Formats the date with the current culture's short date pattern; the value is read-only
        /// and comes from ExpiredDate.
        /// </summary>
        public string ExpiredDateStr
        {
            get { return expiredDate.ToShortDateString(); }
        }

        public VMAbout()
        {
            Version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            // Keeps NetworkIsAvailable current after the page is created; the initial value is
            // taken just below.
            this.MessengerInstance.Register<NotificationMessage<NetworkChangedNotifyMessage>>(this, ReceivedCanEditProfileMessage);

            var appBarVM = DataRepository.Default["AppBarVM"] as VMApplicationBar;
            // Requires "AppBarVM" to be in DataRepository already; any status other than Offline
            // counts as available.
            NetworkIsAvailable = appBarVM.NetworkStatus != NetworkStatus.Offline;

            var userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            // Writes the field rather than the property, so building the page does not save the
            // config, broadcast a message or call the store client.
            _languageType = (int) userConfig.Language;

            this.activationService = new ActivationService();
            this.activationService.OnProStatusChanged += new EventHandler(service_OnProStatusChanged);

            // Loads the initial licence state; later updates come through
            // service_OnProStatusChanged.
            GetActivationInfo();
        }

        #region CheckUpdate
        private RelayCommand _checkUpdateCommand;

        public System.Windows.Input.ICommand CheckUpdateCommand
        {
            get
            {
                // Creates the command on first access and returns the same instance after that.
                return _checkUpdateCommand ??
                       (_checkUpdateCommand =
                        new RelayCommand(CheckUpdate, CanCheckUpdate));
            }
        }

        private bool CanCheckUpdate()
        {
            return !_isCheckingUpdate;
        }
        /// <summary>
        /// Runs the update check. It shows either the update prompt or a "no update" dialog, then
        /// clears the busy flag and the "AboutVM" registration.
        /// </summary>
        private async void CheckUpdate()
        {
            // Registers this instance under "AboutVM" only while the check runs; the key is
            // removed after the result is shown.
            if (!DataRepository.Default.ContainsKey("AboutVM"))
            {
                DataRepository.Default["AboutVM"] = this;
            }

            _isCheckingUpdate = true;

            // CheckHasUpdateAsync fills UpdateList on the shared service instance, and the next
            // call passes that list to the update prompt.
            var has = await Singleton<IxtelinUpdateService>.Instance.CheckHasUpdateAsync();
            if (has)
            {
                // new version
                ViewModelLocator.NewUpdateTipVM.Show(Singleton<IxtelinUpdateService>.Instance.UpdateList);
            }
            else
            {
                //no new version
                VMDialogWindow vm = ViewModelLocator.DialogWindowVM;
                vm.Caption = UtilityHelper.GetStringResources("NotificationTitle");
                vm.Content = UtilityHelper.GetStringResources("CheckSoftwareUpdate_NoUpdateTip");
                vm.ConfirmButtonContent = UtilityHelper.GetStringResources("CloseTitle");
                vm.Show();
            }

            _isCheckingUpdate = false;
            DataRepository.Default.Remove("AboutVM");
        }
        #endregion

        #region User Guide
        private RelayCommand _viewUserGuidCommand;
        public System.Windows.Input.ICommand ViewUserGuidCommand
        {
            get
            {
                return _viewUserGuidCommand ??
                       (_viewUserGuidCommand = new RelayCommand(
                           () =>
                           {
                               // Reads the language from the shared UserConfig, not from this view
                               // model's LanguageType.
                               var appBarVM = DataRepository.Default["UserConfig"] as UserConfig;
                               try
                               {
                                   // Process.Start with a URI opens the guide in the system's
                                   // default handler; any failure is logged instead of thrown.
                                   Process.Start(GetUserGuideUriOfCurrentCulture(appBarVM.Language));
                               }
                               catch (Exception e)
                               {
                                   UtilityHelper.PrintLog(string.Format("[VMAbout] ViewUserGuide failed.\r\n{0}", e), null, true);
                               }
                           }
                           ));
            }
        }
        #endregion

        #region License Agreement
        private RelayCommand _showLicenseCommand;
        public System.Windows.Input.ICommand ShowLicenseCommand
        {
            get
            {
                if (_showLicenseCommand == null)
                {
                    _showLicenseCommand = new RelayCommand(
                        new Action(ShowLicense));
                }

                return _showLicenseCommand;
            }
        }

        /// <summary>
        /// Opens the licence agreement document in the default handler and logs failures without
        /// showing them to the user.
        /// </summary>
        private void ShowLicense()
        {
            try
            {
                Process.Start("http://assets.vendor.example/downloads/software/CortexEndUserLicenseAgreement.pdf");
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("[VMAbout] ShowLicense failed.\r\n{0}", e), null, true);
            }
        }

        #endregion

        #region Open Source Software Notice
        private RelayCommand _showOpenSourceSoftwareNoticeCommand;
        public System.Windows.Input.ICommand ShowOpenSourceSoftwareNoticeCommand
        {
            get
            {
                if (_showOpenSourceSoftwareNoticeCommand == null)
                {
                    _showOpenSourceSoftwareNoticeCommand = new RelayCommand(
                        new Action(ShowOpenSourceSoftwareNotice));
                }

                return _showOpenSourceSoftwareNoticeCommand;
            }
        }

        /// <summary>
        /// Opens the open-source notice page the same way as ShowLicense, logging any failure.
        /// </summary>
        private void ShowOpenSourceSoftwareNotice()
        {
            try
            {
                Process.Start("http://support.vendor.example/cortex-open-source-software-notices");
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("[VMAbout] ShowOpenSourceSoftwareNotice failed.\r\n{0}", e), null, true);
            }
        }

        #endregion

        #region Upgrade GameCast to Pro

        private RelayCommand _upgradeCommand;
        public System.Windows.Input.ICommand UpgradeCommand
        {
            get
            {
                return _upgradeCommand ??
                       (_upgradeCommand = new RelayCommand(
                           () =>
                           {
                               // Opens the purchase view model as a modal window over the main
                               // window.
                               ViewModelLocator.MainWindowVM.ShowModalWindow(ViewModelLocator.GameCastUpgradeToProBuyVM, true, null);
                           }
                           ));
            }
        }

        #endregion

        #region Reactivate Pro License

        private RelayCommand _reactivateLicenseCommand;
        public System.Windows.Input.ICommand ReactivateLicenseCommand
        {
            get
            {
                return _reactivateLicenseCommand ??
                       (_reactivateLicenseCommand = new RelayCommand(
                           () =>
                           {
                               // Opens the suspended-licence view model as a modal window so the
                               // user can reactivate.
                               ViewModelLocator.MainWindowVM.ShowModalWindow(ViewModelLocator.GameCastProSuspendedVM, true, null);
                           }
                           ));
            }
        }

        #endregion
		
		private void LanguageTypeChanged(NotificationMessage<LanguageKind> msg)
		{
			this.ExpiredDate = DateTime.Now;
			this.GetActivationInfo();
		}

        /// <summary>
        /// Copies one snapshot from the activation service into the bindable properties; each
        /// setter notifies only if its value changed.
        /// </summary>
        private void GetActivationInfo()
        {
            ActivationData data = this.activationService.GetActivationInfo();

            this.IsPro = data.IsPro;
            this.IsProSuspended = data.IsProSuspended;
            // The cast truncates, so an active period of 29.9 days shows as 29.
            this.ProPeriod = (int)data.ActivePeriod.TotalDays;
            this.ExpiredDate = data.ExpiredDate;
        }

        /// <summary>
        /// Sends the app's current language to the store service as the user's last language. It is
        /// called without awaiting and logs any exception, so a failure never reaches the
        /// LanguageType setter.
        /// </summary>
        private async void PutLanguageType()
        {
            try
            {
                // The language comes from the application object's CurrentLanguageType, not from
                // the value passed to the setter.
                LanguageKind type = ((IApp)System.Windows.Application.Current).CurrentLanguageType;
                // Only zh_TW is renamed, to "zh_CHT"; every other language is sent as its enum
                // name, for example "pt_BR".
                string platformLang = type == LanguageKind.zh_TW ? "zh_CHT" : type.ToString();

                GameStoreClientEx gmClient = new GameStoreClientEx(ServiceLocator.AccountService);
                await gmClient.SetUserLastLanguage(platformLang);
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("[PutLanguageType] failed.\r\n{0}", e), null, false);
            }
        }

        private void ReceivedCanEditProfileMessage(NotificationMessage<NetworkChangedNotifyMessage> msg)
        {
            // Same rule as in the constructor: any status except Offline means the network is
            // available.
            NetworkIsAvailable = msg.Content.Status != NetworkStatus.Offline;
        }

        /// <summary>
        /// Maps each supported language to a three-letter guide code, for example de to "GER" and
        /// pt_BR to "POB".
        /// </summary>
        private string GetUserGuideUriOfCurrentCulture(LanguageKind lt)
        {
            switch (lt)
            {
                case LanguageKind.de:
                    return FormatUserGuideUri("GER");
                case LanguageKind.en:
                    return FormatUserGuideUri("ENG");
                case LanguageKind.es:
                    return FormatUserGuideUri("SPN");
                case LanguageKind.fr:
                    return FormatUserGuideUri("FRN");
                case LanguageKind.ja:
                    return FormatUserGuideUri("JPN");
                case LanguageKind.ko:
                    return FormatUserGuideUri("KOR");
                case LanguageKind.pt_BR:
                    return FormatUserGuideUri("POB");
                case LanguageKind.ru:
                    return FormatUserGuideUri("RUS");
                case LanguageKind.zh_CN:
                    return FormatUserGuideUri("CHS");
                case LanguageKind.zh_TW:
                    return FormatUserGuideUri("CHT");
                // Any language without its own case falls back to the English guide.
                default:
                    return FormatUserGuideUri("ENG");
            }
        }

        /// <summary>
        /// Builds the guide address from the running version's Major and Minor numbers plus the
        /// culture code.
        /// </summary>
        private string FormatUserGuideUri(string culture)
        {
            Version v = Assembly.GetEntryAssembly().GetName().Version;
            return string.Format("http://dl.vendor.example/master-guides/Cortex/v{0}.{1}/CortexOMG-{2}.pdf", v.Major, v.Minor, culture);
        }

        /// <summary>
        /// Handler for the service's Pro-status event; it reloads the whole snapshot rather than
        /// reading the event arguments.
        /// </summary>
        private void service_OnProStatusChanged(object sender, EventArgs e)
        {
            this.GetActivationInfo();
        }
    }
}
