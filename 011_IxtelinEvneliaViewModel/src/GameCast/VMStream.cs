/*
 * Presents the streaming settings to the view and keeps them in step with FPSConfigManager and
 * FPSService in both directions. Config objects come in through the SetConfig overloads, which
 * copy each value into a property while isSetting is true, so the setters only raise change
 * notifications. When the user edits a property while isSetting is false, the setter passes the
 * new value to the matching FPSService call. InitEvent loads the common and streaming configs,
 * then subscribes to their change events and to language messages, and Cleanup removes those
 * subscriptions again. Codecs is filled from the service's cached encoder list, and for non-Pro
 * users an x264 entry is added that becomes openh264 when chosen.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.WPF.Library.MVVM.Threading;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    /// <summary>
    /// View model for the streaming settings page. Any property added here that writes to
    /// FPSService should follow the same isSetting check as the others, or loading a config will
    /// send every value back to the service.
    /// </summary>
    public class VMStream : ValidationBaseViewModel
    {
        /// <summary>
        /// When false, SetConfig never fetches the encoder list. Only the VMStream(bool)
        /// constructor sets it.
        /// </summary>
        private bool loadCodec = true;
        /// <summary>
        /// True while SetConfig or LanguageTypeChanged copies config values into properties.
        /// Setters check it so that loading a config does not push the same values back to
        /// FPSService, register hotkeys or copy image files.
        /// </summary>
        bool isSetting = false;
        /// <summary>
        /// The first account in the last applied streaming config whose IsSelected is true, or null
        /// when no account was selected.
        /// </summary>
        private StreamingAccount currentAccount;
        /// <summary>
        /// Stays true while a login call is awaited, which makes LoginCommand's CanExecute return
        /// false so a second login cannot start.
        /// </summary>
        private bool isLoginning;

        public StreamingStatusShower StreamingStatusShower
        {
            get
            {
                // Returns the shared instance, so every VMStream binds to the same status object.
                return StreamingStatusShower.Instance;
            }
        }

        bool isShowEditImage = false;
        VMEditImage editImage;

        /// <summary>
        /// Name passed to RaisePropertyChanged by the private setter below.
        /// </summary>
        public const string HasAccountLoginPropertyName = "HasAccountLogin"; 

        private bool _hasAccountLogin = false;
        public bool HasAccountLogin
        {
            get
            {
                return _hasAccountLogin;
            }
            // Only SetConfig changes this, based on whether a selected account was found. The
            // notification is raised only when the value actually changes.
            private set
            {
                if (_hasAccountLogin != value)
                {
                    _hasAccountLogin = value;
                    RaisePropertyChanged(HasAccountLoginPropertyName);
                }
            }
        }

        private string startOrStopHotKey;
        public string StartOrStopHotKey
        {
            get
            {
                return startOrStopHotKey;
            }
            set
            {
                if (startOrStopHotKey != value)
                {
                    startOrStopHotKey = value;
                    RaisePropertyChanged("StartOrStopHotKey");
                    // A failed registration does not undo the value. The new hotkey stays shown
                    // with an Occupy validation error until a later successful registration sets
                    // the error back to an empty string. While a config is loading, no
                    // registration or error update happens.
                    if (!isSetting)
                    {
                        if (FPSService.Instance.SetHotkey(startOrStopHotKey, HotkeyType.AudioRecording, true, false, true))
                        {
                            SetError("StartOrStopHotKey", string.Empty);
                        }
                        else
                        {
                            SetError("StartOrStopHotKey", "Occupy");
                        }
                    }
                }
            }
        }

        private string accountName;
        public string AccountName
        {
            get
            {
                return accountName;
            }
            set
            {
                
                // No equality check and no service call. SetConfig copies this value from the
                // selected account for display.
                accountName = value;
                RaisePropertyChanged("AccountName");
            }
        }

        private StreamingPlatform accountPlatForm;
        public StreamingPlatform AccountPlatForm
        {
            get
            {
                return accountPlatForm;
            }
            set
            {
                accountPlatForm = value;
                RaisePropertyChanged("AccountPlatForm");
            }
        }

        private bool ifShowBRBScreen;
        public bool IfShowBRBScreen
        {
            get
            {
                return ifShowBRBScreen;
            }
            set
            {
                ifShowBRBScreen = value;
                RaisePropertyChanged("IfShowBRBScreen");
                // Like the other setting setters, this starts the service call without awaiting
                // it, so the setter returns before the service has applied the value.
                if (!isSetting)
                {
                    FPSService.Instance.SetIsShowBRBAsync(ifShowBRBScreen,true,false);
                }
            }
        }

        private bool isShowWaterMark;
        public bool IsShowWaterMark
        {
            get
            {
                return isShowWaterMark;
            }
            set
            {
                isShowWaterMark = value;
                RaisePropertyChanged("IsShowWaterMark");
                if (!isSetting)
                {
                    FPSService.Instance.SetIsShowWatermarkAsync(isShowWaterMark,true,false);
                }
            }
        }

        private bool ifSaveLocal;
        public bool IfSaveLocal
        {
            get
            {
                return ifSaveLocal;
            }
            set
            {
                ifSaveLocal = value;
                RaisePropertyChanged("IfSaveLocal");
                if (!isSetting)
                {
                    FPSService.Instance.SetStreamingCopyToLocalAsync(ifSaveLocal,true,false);
                }
            }
        }

        private bool isDelay = true;
        public bool IsDelay {
            get {
                return isDelay;
            }
            set {
                isDelay = value;
                RaisePropertyChanged("IsDelay");
                if (!isSetting) {
                    FPSService.Instance.SetStreamingIsDelay(isDelay, true, false);
                }
            }
        }

        private Resolution videoResolution;
        public Resolution VideoResolution
        {
            get
            {
                return videoResolution;
            }
            set
            {
                // Only an actual change is forwarded, so assigning the same resolution again makes
                // no service call.
                if (videoResolution != value)
                {
                    videoResolution = value;
                    RaisePropertyChanged("VideoResolution");
                    if (!isSetting)
                    {
                        FPSService.Instance.SetStreamingResolutionAsync(videoResolution,true,false);
                    }
                }
            }
        }

        private Quality codec;
        public Quality Codec
        {
            get
            {
                return codec;
            }
            set
            {
                codec = value;
                RaisePropertyChanged("Codec");
                if (!isSetting)
                {
                    FPSService.Instance.SetStreamingQualityAsync(codec, true, false);
                }
            }
        }

        /// <summary>
        /// The setter replaces the instance only in service_OnProStatusChanged. Elsewhere the same
        /// collection is cleared and refilled in place.
        /// </summary>
        private ObservableCollection<string> codecs = new ObservableCollection<string>();
        /// <summary>
        /// 服务端返回的编码方式列表
        /// </summary>
        public ObservableCollection<string> Codecs {
            get { return codecs; }
            set {
                if (codecs != value) {
                    codecs = value;
                    RaisePropertyChanged("Codecs");
                }
            }
        }

        /// <summary>
        /// Locked around the clear-and-refill in SetConfig's dispatched loader. LanguageTypeChanged
        /// and the x264 additions change Codecs without taking this lock.
        /// </summary>
        private readonly object codecsSyncRoot = new object();

        private string currentCodec = string.Empty;
        /// <summary>
        /// 当前编码方式
        /// </summary>
        public string CurrentCodec {
            get { return currentCodec; }
            set {
                // A null value is ignored, so the current encoder and the service stay unchanged.
                if (value != null) {
                    // Non-Pro users cannot keep x264. Choosing it, or loading it from a config,
                    // stores openh264 instead and calls ShowUpgradeInfo even while isSetting is
                    // true. For example, setting "x264" with IsPro false leaves CurrentCodec as
                    // "openh264".
                    if (value.Equals("x264") && !IsPro) {
                        value = "openh264";
                        ShowUpgradeInfo();
                    }
                    if (currentCodec != null) {
                        currentCodec = value;
                        RaisePropertyChanged("CurrentCodec");

                        // The service receives the value after substitution, so a non-Pro x264
                        // choice is sent as openh264.
                        if (!isSetting) {
                            FPSService.Instance.SetStreamingEncoderAsync(currentCodec, true, false);
                        }
                    }
                }
            }
        }

        private int videoFPS;
        public int VideoFPS
        {
            get
            {
                return videoFPS;
            }
            set
            {
                videoFPS = value;
                RaisePropertyChanged("VideoFPS");
                if (!isSetting)
                {
                    FPSService.Instance.SetStreamingFPSAsync(videoFPS,true,false);
                }
            }
        }

        private string brbPath;
        public string BrbPath
        {
            get
            {
                return brbPath;
            }
            set
            {
                if (brbPath != value)
                {
                    // Clearing the field and notifying before storing the new value means bound
                    // views see an empty path first, then the new one.
                    brbPath = string.Empty;
                    RaisePropertyChanged("BrbPath");
                    brbPath = value;
                    RaisePropertyChanged("BrbPath");
                    if (!isSetting)
                    {
                        // A user-chosen image is copied over BRB.png in the current user's config
                        // directory, replacing any earlier copy. The default BRB image is passed
                        // to the service as is.
                        if (brbPath != FPSConfigManager.DefaultBRBPath)
                        {
                            string newPath = Path.Combine(ConstantResource.CurrentUserConfigDirectory, "BRB.png");
                            
                            try
                            {
                                File.Copy(brbPath, newPath, true);
                                // On success the service is given the copy. Any copy failure is
                                // swallowed, and the chosen path is sent instead.
                                brbPath = newPath;
                            }
                            catch (Exception)
                            {
                            }
                            
                        }
                        FPSService.Instance.SetBRBAsync(brbPath,true,false);
                    }
                }
            }
        }

        private string waterMarkPath;

        public string WaterMarkPath
        {
            get
            {
                return waterMarkPath;
            }
            set
            {
                if (waterMarkPath != value)
                {
                    // Same empty-then-value notification as BrbPath.
                    waterMarkPath = string.Empty;
                    RaisePropertyChanged("WaterMarkPath");
                    waterMarkPath = value;
                    RaisePropertyChanged("WaterMarkPath");
                    if (!isSetting)
                    {
                        // Same copy handling as BrbPath, with WaterMark.png as the target file and
                        // the default watermark path exempt.
                        if (waterMarkPath != FPSConfigManager.DefaultWatermarkPath)
                        {
                            string newPath = Path.Combine(ConstantResource.CurrentUserConfigDirectory, "WaterMark.png");
                            
                            try
                            {
                                File.Copy(waterMarkPath, newPath, true);
                                waterMarkPath = newPath;
                            }
                            catch (Exception)
                            {
                            }
                        }
                        FPSService.Instance.SetWatermarkAsync(waterMarkPath,true,false);
                    }
                }
            }
        }

        private int timeout;
        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                if (timeout != value)
                {
                    timeout = value;
                    RaisePropertyChanged("Timeout");
                    if (!isSetting)
                    {
                        // The property is in seconds and the service takes milliseconds, so 30 is
                        // sent as 30000. SetConfig divides by 1000 on the way back, which drops
                        // any part-second, e.g. 30500 ms shows as 30.
                        FPSService.Instance.SetStreamingTimeoutAsync(timeout * 1000,true,false);
                    }
                }
            }
        }

        private int delay;
        public int Delay
        {
            get
            {
                return delay;
            }
            set
            {
                if (delay != value)
                {
                    delay = value;
                    RaisePropertyChanged("Delay");
                    if (!isSetting)
                    {
                        // Passed through unscaled, unlike Timeout.
                        FPSService.Instance.SetStreamingDelayAsync(value,true,false);
                    }
                }
            }
        }

        private string nameColour;
        public string NameColour
        {
            get
            {
                return nameColour;
            }
            set
            {
                if (nameColour != value)
                {
                    nameColour = value;
                    RaisePropertyChanged("NameColour");
                    if (!isSetting)
                    {
                        FPSService.Instance.SetChatNameColorAsync(nameColour,true,false);
                    }
                }
            }
        }

        private string textColour;
        public string TextColour
        {
            get
            {
                return textColour;
            }
            set
            {
                if (textColour != value)
                {
                    textColour = value;
                    RaisePropertyChanged("TextColour");
                    if (!isSetting)
                    {
                        FPSService.Instance.SetChatTextColorAsync(textColour,true,false);
                    }
                }
            }
        }

        private bool ifAutoStream;
        /// <summary>
        /// 推流设置模式切换 true : 自动 false : 高级
        /// </summary>
        public bool IfAutoStream
        {
            get
            {
                return ifAutoStream;
            }
            set
            {
                // Changes only. A repeated assignment of the same mode makes no service call.
                if (value != ifAutoStream)
                {
                    ifAutoStream = value;
                    RaisePropertyChanged("IfAutoStream");
                    if (!isSetting)
                    {
                        FPSService.Instance.SetStreamingAutomaticSetting(ifAutoStream,true,false);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the encoder list as part of SetConfig, because loadCodec defaults to true.
        /// </summary>
        public VMStream()
        {
            InitEvent();
        }
        
        /// <summary>
        /// Pass false for an instance that should not fetch the encoder list.
        /// </summary>
        public VMStream(bool loadCodec)
        {
            this.loadCodec = loadCodec;
            InitEvent();
        }
        /// <summary>
        /// Safe to call more than once. Each handler is removed before it is added again, so
        /// repeated calls do not stack subscriptions or apply each config change twice.
        /// </summary>
        public void InitEvent() {
            MessengerInstance.Unregister<NotificationMessage<LanguageType>>(this, LanguageTypeChanged);
            FPSConfigManager.StreamingConfigChanged -= FPSConfigManager_StreamingConfigChanged;
            FPSConfigManager.CommonConfigChanged -= FPSConfigManager_CommonConfigChanged;

            // Applies the current configs before subscribing, so the view starts with the saved
            // values and no change events arrive halfway through loading. The common config goes
            // first, then the streaming config.
            SetConfig(FPSConfigManager.AllConfig.CommonConfig);
            SetConfig(FPSConfigManager.AllConfig.StreamingConfig);

            FPSConfigManager.StreamingConfigChanged += FPSConfigManager_StreamingConfigChanged;
            FPSConfigManager.CommonConfigChanged += FPSConfigManager_CommonConfigChanged;
            MessengerInstance.Register<NotificationMessage<LanguageType>>(this, LanguageTypeChanged);
        }

        /// <summary>
        /// Removes the same three subscriptions InitEvent adds. InitEvent can add them back later.
        /// </summary>
        public override void Cleanup()
        {
            MessengerInstance.Unregister<NotificationMessage<LanguageType>>(this, LanguageTypeChanged);
            FPSConfigManager.StreamingConfigChanged -= FPSConfigManager_StreamingConfigChanged;
            FPSConfigManager.CommonConfigChanged -= FPSConfigManager_CommonConfigChanged;
            base.Cleanup();
        }

        RelayCommand<StreamingPlatform> loginCommand;
        public RelayCommand<StreamingPlatform> LoginCommand
        {
            get
            {
                return loginCommand ?? (loginCommand = new RelayCommand<StreamingPlatform>(
                                                                    async (o) => 
                                                                    {
                                                                        // Because CanExecute reads isLoginning, the login
                                                                        // button stays disabled until the await ends.
                                                                        isLoginning = true;
                                                                        if (await FPSService.Instance.LoginStreamingPlatformAsync(o))
                                                                        {
                                                                            // A successful login reloads the streaming config so
                                                                            // that the account name, platform and
                                                                            // HasAccountLogin show the newly selected account.
                                                                            SetConfig(FPSConfigManager.AllConfig.StreamingConfig);
                                                                        }
                                                                        isLoginning = false;
                                                                    },
                                                                    (o) => 
                                                                        {
                                                                            // Login is allowed only when the application bar
                                                                            // view model is in DataRepository under AppBarVM,
                                                                            // the network is not Offline, and no login is
                                                                            // running.
                                                                            VMApplicationBar vm = DataRepository.Default["AppBarVM"] as VMApplicationBar;
                                                                            if (vm == null)
                                                                            {
                                                                                return false;
                                                                            }
                                                                            return vm.NetworkStatus != NetworkStatus.Offline && !isLoginning;
                                                                        }
                                                                    )
                                                                );
            }
        }

        RelayCommand logoutCommand;
        public RelayCommand LogoutCommand
        {
            get 
            {
                return logoutCommand ?? (logoutCommand = new RelayCommand(
                                                                          () => 
                                                                          {
                                                                              UtilityHelper.PrintLog("[VMStream] Disconnect server");
                                                                              // Started without awaiting, so the command returns
                                                                              // right away. Nothing here changes HasAccountLogin.
                                                                              FPSService.Instance.DeleteCurrentStreamingAccountAsync();
                                                                          }
                                                                         )
                                                       );
            }
        }

        RelayCommand<EditImageTypes> editImageCommand;
        public RelayCommand<EditImageTypes> EditImageCommand
        {
            get
            {
                return editImageCommand ?? (editImageCommand = new RelayCommand<EditImageTypes>(
                                                                    async (type) => 
                                                                    {
                                                                        // Blocks the command through CanExecute so a fast
                                                                        // double click cannot open a second editor.
                                                                        isShowEditImage = true;
                                                                        // Every call reuses the same editor view model from
                                                                        // ViewModelLocator and sets its type, parent and
                                                                        // image path again.
                                                                        editImage = Ixtelin.Evnelia.ViewModel.ViewModelLocator.GameCastEditImageVM;
                                                                        editImage.EditImageType = type;
                                                                        editImage.Parent = this;
                                                                        // Types other than BRB and WaterMark leave ImagePath
                                                                        // as the shared editor last had it.
                                                                        switch (type)
                                                                        { 
                                                                            case EditImageTypes.BRB:
                                                                                editImage.ImagePath = BrbPath;
                                                                                break;
                                                                            case EditImageTypes.WaterMark:
                                                                                editImage.ImagePath = waterMarkPath;
                                                                                break;
                                                                        }
                                                                        ViewModelLocator.MainWindowVM.ShowModalWindow(editImage, true, null);
                                                                        // The command stays disabled until 300 ms after
                                                                        // ShowModalWindow returns.
                                                                        await Task.Delay(300);
                                                                        isShowEditImage = false;
                                                                    },
                                                                    (type) =>
                                                                    {
                                                                        return isShowEditImage == false;
                                                                    }
                                                                   )
                                                                );
            }
        }

        RelayCommand learnMoreCommand;
        public RelayCommand LearnMoreCommand
        {
            get
            {
                return learnMoreCommand ?? (learnMoreCommand = new RelayCommand(
                                                                    () => 
                                                                    {
                                                                        // Same prompt that CurrentCodec shows when a non-Pro
                                                                        // user picks x264.
                                                                        ShowUpgradeInfo();
                                                                    }
                                                                   )
                                                                );
            }
        }

        /// <summary>
        /// Rebuilds the encoder list and reapplies the saved encoder. service_OnProStatusChanged
        /// also calls it with a null message, which is safe because msg is never read.
        /// </summary>
        private async void LanguageTypeChanged(NotificationMessage<LanguageType> msg)
        {
            // The list stays empty until the await below finishes, so bindings briefly see no
            // encoders.
            Codecs.Clear();

            // Reapplied under isSetting so the saved encoder is not sent back to the service, but
            // the x264 substitution still applies. A non-Pro user whose config names x264 gets
            // openh264 and the upgrade prompt.
            isSetting = true;
            if (!string.IsNullOrEmpty(FPSConfigManager.AllConfig.StreamingConfig.EncoderName))
            {
                CurrentCodec = FPSConfigManager.AllConfig.StreamingConfig.EncoderName;
                RaisePropertyChanged("CurrentCodec");
            }
            isSetting = false;
            // No Codecs.Count check here, unlike SetConfig. The list is always refilled from the
            // service cache, and a null result leaves it empty.
            var result = FPSService.Instance.GetCacheEncoderListAsync();
            await result;
            var data = result.Result;
            if (data != null) {
                foreach (var item in data) {
                    Codecs.Add(item);
                }
            }
            // For non-Pro users x264 is appended to a non-empty list so that it stays visible as
            // an option. Choosing it goes through the CurrentCodec substitution. An empty list
            // stays empty.
            if (!IsPro) {
                if (!Codecs.Contains("x264")) {
                    if (Codecs.Count > 0) {
                        Codecs.Add("x264");
                    }
                }
            }
        }

        /// <summary>
        /// Copies a streaming config into the properties. Called at startup, after a login and on
        /// every StreamingConfigChanged event. A null config changes nothing.
        /// </summary>
        private void SetConfig(StreamingConfig config)
        {
            if (config == null)
            {
                return;
            }
            // Everything up to the isSetting reset only updates properties and notifications. No
            // FPSService setter or hotkey registration runs.
            isSetting = true;
            IfSaveLocal = config.SaveCopyToLocal;
            IsDelay = config.IsDelay;
            StartOrStopHotKey = config.Hotkey;
            // Integer division turns the stored milliseconds into whole seconds for display.
            Timeout = config.TimeoutMilliSeconds / 1000;
            Delay = config.Delay;
            TextColour = config.ChatColor.TextColor;
            NameColour = config.ChatColor.NameColor;
            VideoResolution = config.VideoResolution;
            Codec = config.StreamingQuality;
            VideoFPS = config.FPS;
            IfAutoStream = config.UseAutomaticSetting;
            // Takes the first selected account. If accounts exist but none is selected,
            // HasAccountLogin becomes false while AccountName and AccountPlatForm keep their
            // earlier values.
            if (config.Accounts.Count > 0)
            {
                currentAccount = null;
                foreach (StreamingAccount item in config.Accounts)
                {
                    if (item.IsSelected)
                    {
                        currentAccount = item;
                        break;
                    }
                }
                if (currentAccount != null)
                {
                    HasAccountLogin = true;
                    AccountName = currentAccount.Name;
                    AccountPlatForm = currentAccount.Platform;
                }
                else
                {
                    HasAccountLogin = false;
                }
            }
            else
            {
                HasAccountLogin = false;
            }
            // An empty or null encoder name leaves CurrentCodec as it was.
            if (!string.IsNullOrEmpty(config.EncoderName))
            {
                CurrentCodec = config.EncoderName;
            }
            // Reset before the dispatched loader runs, so assignments made later on the UI thread
            // are outside the guard.
            isSetting = false;
            if (loadCodec)
            {
                // Runs on the UI thread because Codecs is bound to the view and is changed inside.
                DispatcherHelper.InvokeAsync(async () => 
                {
                    // The list is fetched only while Codecs is empty, so later config changes do
                    // not reload it. LanguageTypeChanged is the path that rebuilds a filled list.
                    if (Codecs.Count == 0)
                    {
                        var data = await FPSService.Instance.GetCacheEncoderListAsync();
                        if (data != null)
                        {
                            UtilityHelper.PrintLog(string.Format("[VMStream] [GetCodec] count:{0}", data.Count), isOnlyDebug: true);
                            lock (codecsSyncRoot)
                            {
                                Codecs.Clear();
                                foreach (string item in data)
                                {
                                    Codecs.Add(item);
                                    UtilityHelper.PrintLog(string.Format("[VMStream] [GetCodec] {0}", item), isOnlyDebug: true);
                                }
                            }
                            // Same non-Pro x264 entry as in LanguageTypeChanged, added only to a
                            // non-empty list that lacks it.
                            if (!IsPro)
                            {
                                if (!Codecs.Contains("x264") && Codecs.Count > 0)
                                {
                                    Codecs.Add("x264");
                                }
                            }
                        }
                        // Raised whenever the list was empty on entry, even when the service
                        // returned null.
                        RaisePropertyChanged("Codecs");
                    }
                });
            }
        }

        /// <summary>
        /// Applies image paths and BRB or watermark visibility from the common config. A null
        /// config changes nothing.
        /// </summary>
        private void SetConfig(CommonConfig config)
        {
            if (config == null)
            {
                return;
            }
            isSetting = true;
            {
                // Non-Pro users always get the default images whatever the config says. Because
                // isSetting is true, no file is copied and the service is not told about the
                // reset.
                if (IsPro)
                {
                    WaterMarkPath = config.WaterMarkImagePath;
                    BrbPath = config.BRBImagePath;
                }
                else {
                    WaterMarkPath = FPSConfigManager.DefaultWatermarkPath;
                    BrbPath = FPSConfigManager.DefaultBRBPath;
                }
            }
            // Visibility flags are applied for Pro and non-Pro users alike.
            IfShowBRBScreen = config.IsShowBRB;
            IsShowWaterMark = config.IsShowWatermark;
            isSetting = false;
        }

        /// <summary>
        /// Each streaming config change reapplies every streaming property, so edits made elsewhere
        /// show up in this view.
        /// </summary>
        void FPSConfigManager_StreamingConfigChanged(object sender, StreamingConfig e)
        {
            UtilityHelper.PrintLog("[VMStream] stream config changed");
            SetConfig(e);
        }

        /// <summary>
        /// Reapplies image paths and visibility flags. For non-Pro users this resets the paths to
        /// the defaults each time.
        /// </summary>
        void FPSConfigManager_CommonConfigChanged(object sender, CommonConfig e)
        {
            UtilityHelper.PrintLog("[VMStream] common config changed");
            SetConfig(e);
        }

        /// <summary>
        /// Handles a change in Pro status after the base handler has run. Which branch runs depends
        /// only on whether sender's string form equals "1".
        /// </summary>
        protected override void service_OnProStatusChanged(object sender, EventArgs e) {
            base.service_OnProStatusChanged(sender, e);
            // When sender is not "1", the encoder list is rebuilt with the non-Pro x264 handling,
            // and the common config is reapplied so that non-Pro users fall back to the default
            // images.
            if (!sender.ToString().Equals("1")) {
                LanguageTypeChanged(null);
                SetConfig(FPSConfigManager.AllConfig.CommonConfig);
            } else {
                // Otherwise the same collection is set to null and then set back. The Codecs
                // setter raises a change only when the reference differs, so the null in between
                // makes bindings refresh while keeping the list's contents.
                var tempCodecs = Codecs;
                Codecs = null;
                Codecs = tempCodecs;
            }
        }
    }
}
