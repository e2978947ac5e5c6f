/*
 * Mirrors the capture settings held by FPSConfigManager into bindable properties and sends user
 * edits back through FPSService. Config-driven updates go through SetConfig with isSetting raised,
 * so the setters store and announce the value without calling the service. Any assignment made
 * while isSetting is false is treated as a user edit and forwarded. The encoder list is filled
 * asynchronously from FPSService's cached list. For non-Pro users an "x264" entry is appended, and
 * the CurrentCodec setter turns that choice into "openh264" and shows upgrade info. Language and
 * Pro-status changes rebuild or refresh the codec list.
 */
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.WPF.Library.MVVM.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{

    public class VMCapture : ValidationBaseViewModel
    {
        public VMCapture()
        {
            InitEvent();
            Init();
        }

        public VMCapture(bool loadCodec)
        {
            // Passing false skips the asynchronous encoder-list load in Init. The default
            // constructor keeps the field's initial value of true.
            this.loadCodec = loadCodec;

            InitEvent();
            Init();
        }

        /// <summary>
        /// True marks assignments that come from configuration rather than the user. Each
        /// forwarding setter checks it before calling FPSService.
        /// </summary>
        private bool isSetting;

        public void InitEvent()
        {
            // Handlers are detached first, so calling InitEvent again does not attach them twice.
            MessengerInstance.Unregister<NotificationMessage<LanguageType>>(this, LanguageTypeChanged);
            FPSConfigManager.CaptureConfigChanged -= FPSConfigManager_CaptureConfigChanged;
            FPSConfigManager.CommonConfigChanged -= FPSConfigManager_CommonConfigChanged;

            // Applies the current AllConfig values before the change events are hooked, so the
            // initial state always comes from the stored config.
            SetConfig(FPSConfigManager.AllConfig.CaptureConfig);
            SetConfig(FPSConfigManager.AllConfig.CommonConfig);

            MessengerInstance.Register<NotificationMessage<LanguageType>>(this, LanguageTypeChanged);
            FPSConfigManager.CaptureConfigChanged += FPSConfigManager_CaptureConfigChanged;
            FPSConfigManager.CommonConfigChanged += FPSConfigManager_CommonConfigChanged;
        }

        public override void Cleanup()
        {
            // Undoes the subscriptions made in InitEvent. The shared StreamingStatusShower is left
            // untouched.
            MessengerInstance.Unregister<NotificationMessage<LanguageType>>(this, LanguageTypeChanged);
            FPSConfigManager.CaptureConfigChanged -= FPSConfigManager_CaptureConfigChanged;
            FPSConfigManager.CommonConfigChanged -= FPSConfigManager_CommonConfigChanged;


            base.Cleanup();
        }

        private async void LanguageTypeChanged(NotificationMessage<LanguageType> msg)
        {
            // Empties the list first, so the rebuilt list holds only what the service returns now.
            Codecs.Clear();

            if (!string.IsNullOrEmpty(FPSConfigManager.AllConfig.CaptureConfig.VideoCaptureConfig.EncoderName))
            {
                // isSetting keeps the setter from writing the encoder back to the service. The
                // setter only raises when the value changes, so the explicit notification below
                // makes the view read the selection again even if it is unchanged. The setter's
                // x264-to-openh264 rule still applies here.
                isSetting = true;

                CurrentCodec = FPSConfigManager.AllConfig.CaptureConfig.VideoCaptureConfig.EncoderName;

                isSetting = false;

                RaisePropertyChanged(() => this.CurrentCodec);
            }

            // If the service returns null, Codecs stays empty. The non-Pro "x264" step below then
            // adds nothing, because the count is zero.
            List<string> codecs = await FPSService.Instance.GetCacheEncoderListAsync();

            if (codecs != null)
            {
                foreach (var item in codecs)
                {
                    Codecs.Add(item);
                }
            }

            // Non-Pro lists gain "x264" only when they are non-empty and lack it. Selecting it is
            // turned into "openh264" by the CurrentCodec setter.
            if (!IsPro)
            {
                if (!Codecs.Contains("x264") && Codecs.Count > 0)
                {
                    Codecs.Add("x264");
                }
            }
        }

        private void Init()
        {
            if (loadCodec)
            {
                // The load is queued through DispatcherHelper. The Count check skips it if
                // something else, such as a language change, has already filled the list.
                DispatcherHelper.InvokeAsync(async () =>
                    {
                        if (Codecs.Count == 0)
                        {
                            List<string> codecs = await FPSService.Instance.GetCacheEncoderListAsync();

                            if (codecs != null)
                            {
                                UtilityHelper.PrintLog(string.Format("[VMCapture] [GetCodec] count:{0}", codecs.Count));

                                // Clearing and refilling under codecsSyncRoot replaces anything
                                // added between the Count check and this point. The non-Pro "x264"
                                // step runs after the lock is released.
                                lock (codecsSyncRoot)
                                {
                                    Codecs.Clear();
                                    foreach (var item in codecs)
                                    {
                                        Codecs.Add(item);
                                    }
                                }
                            }

                            if (!IsPro)
                            {
                                if (!Codecs.Contains("x264") && Codecs.Count > 0)
                                {
                                    Codecs.Add("x264");
                                }
                            }
                        }
                    });
            }
        }

        private void SetConfig(CaptureConfig config)
        {
            // A null config is ignored. Every setter below runs with isSetting true, so each one
            // raises PropertyChanged but none calls FPSService. An empty EncoderName keeps the
            // previous CurrentCodec instead of clearing it.
            if (config == null)
            {
                return;
            }

            isSetting = true;

            TakeShotKey = config.ScreenshotConfig.Hotkey;
            VideoCaptureKey = config.VideoCaptureConfig.Hotkey;
            PictureType = config.ScreenshotConfig.ImageType;
            // Only FullScreen maps to true. Any other ScreenshotMode becomes false, which the
            // setter would send as ActiveWindow.
            SreenShotModeFull = config.ScreenshotConfig.Mode == Component.FPSServiceEx.Models.ScreenshotMode.FullScreen;
            SavePath = config.SaveDirectory;
            RecordQuality = config.VideoCaptureConfig.Quality;
            VideoResolution = config.VideoCaptureConfig.VideoResolution;
            VideoFPS = config.VideoCaptureConfig.FPS;
            IfAutoRecord = config.VideoCaptureConfig.UseAutomaticSetting;

            if (!string.IsNullOrEmpty(config.VideoCaptureConfig.EncoderName))
            {
                CurrentCodec = config.VideoCaptureConfig.EncoderName;
            }

            isSetting = false;
        }

        private void SetConfig(CommonConfig config)
        {
            if (config == null)
            {
                return;
            }

            isSetting = true;
            
            isSetting = false;
        }

        private void FPSConfigManager_CaptureConfigChanged(object sender, CaptureConfig e)
        {
            SetConfig(e);
        }

        private void FPSConfigManager_CommonConfigChanged(object sender, CommonConfig e)
        {
            SetConfig(e);
        }

        protected override void service_OnProStatusChanged(object sender, EventArgs e)
        {
            base.service_OnProStatusChanged(sender, e);

            // When the sender's string form is "1", Codecs is set to null and then back. The
            // setter only raises on a reference change, so the null step gives two notifications
            // that make bindings re-read the same collection. Otherwise the list is rebuilt by
            // LanguageTypeChanged, which ignores its message argument and, being async void, is
            // not awaited here.
            if (sender.ToString().Equals("1"))
            {
                //刷新UI
                var tmp = Codecs;
                Codecs = null;
                Codecs = tmp;
            }
            else
            {
                LanguageTypeChanged(null);
            }
        }

        private string takeShotKey;
        public string TakeShotKey
        {
            get { return takeShotKey; }
            set
            {
                // The key is stored and shown before FPSService accepts it. If SetHotkey returns
                // false, the property gets the "Occupy" error; success clears the error with an
                // empty message. Config loads skip both the call and the error update.
                if (takeShotKey != value)
                {
                    takeShotKey = value;

                    RaisePropertyChanged(() => this.TakeShotKey);

                    if (!isSetting)
                    {
                        if(FPSService.Instance.SetHotkey(takeShotKey, Component.FPSServiceEx.Models.HotkeyType.Screenshot, true, false, true))
                        {
                            SetError(() => this.TakeShotKey, string.Empty);
                        }
                        else
                        {
                            SetError(() => this.TakeShotKey, "Occupy");
                        }
                        
                    }
                }
            }
        }

        private string videoCaptureKey;
        public string VideoCaptureKey
        {
            get { return videoCaptureKey; }
            set
            {
                if (videoCaptureKey != value)
                {
                    videoCaptureKey = value;

                    RaisePropertyChanged(() => this.VideoCaptureKey);

                    // Follows the same flow as TakeShotKey, but registers the recording-toggle
                    // hotkey.
                    if (!isSetting)
                    {
                        if(FPSService.Instance.SetHotkey(videoCaptureKey, Component.FPSServiceEx.Models.HotkeyType.RecordingSwitch, true, false, true))
                        {
                            SetError(() => this.VideoCaptureKey, string.Empty);
                        }
                        else
                        {
                            SetError(() => this.VideoCaptureKey, "Occupy");
                        }
                        
                    }
                }
            }
        }

        private string savePath;
        public string SavePath
        {
            get 
            { 
                return savePath; 
            }
            set
            {
                if (savePath != value)
                {
                    savePath = value;

                    RaisePropertyChanged(() => this.SavePath);

                    if (!isSetting)
                    {
                        FPSService.Instance.SetSaveDirectory(savePath, false, true);
                    }
                }
            }
        }

        private ImageType pictureType;
        public ImageType PictureType
        {
            get { return pictureType; }
            set
            {
                if (pictureType != value)
                {
                    pictureType = value;

                    RaisePropertyChanged(() => this.PictureType);

                    if (!isSetting)
                    {
                        FPSService.Instance.SetScreenshotImageType(pictureType, true, false);
                    }
                }
            }
        }

        private bool sreenShotModeFull;
        public bool SreenShotModeFull
        {
            get { return sreenShotModeFull; }
            set
            {
                if (sreenShotModeFull != value)
                {
                    sreenShotModeFull = value;

                    RaisePropertyChanged(() => this.SreenShotModeFull);

                    if (!isSetting)
                    {
                        // True is sent as FullScreen and false as ActiveWindow.
                        FPSService.Instance.SetScreenshotMode(sreenShotModeFull ? Component.FPSServiceEx.Models.ScreenshotMode.FullScreen : Component.FPSServiceEx.Models.ScreenshotMode.ActiveWindow, true, false);
                    }
                }
            }
        }

        private Resolution videoResolution;
        public Resolution VideoResolution
        {
            get { return videoResolution; }
            set
            {
                if (videoResolution != value)
                {
                    videoResolution = value;
                    RaisePropertyChanged(() => this.VideoResolution);

                    if (!isSetting)
                    {
                        // The returned task is not awaited, so the setter returns before the
                        // service has applied the resolution.
                        FPSService.Instance.SetRecordingResolutionAsync(videoResolution, true, true);
                    }
                }
            }
        }

        private Quality recordQuality;
        public Quality RecordQuality
        {
            get { return recordQuality; }
            set
            {
                if (recordQuality != value)
                {
                    recordQuality = value;
                    RaisePropertyChanged(() => this.RecordQuality);

                    if (!isSetting)
                    {
                        // As with resolution, the quality change is started but not awaited.
                        FPSService.Instance.SetRecordingQualityAsync(recordQuality, true, true);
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
                // Unlike the other settings, this setter has no equality check. Every assignment
                // raises PropertyChanged and, outside config loads, calls SetRecordingFPSAsync
                // even when the value is unchanged.
                videoFPS = value;
                RaisePropertyChanged(() => this.VideoFPS);

                if (!isSetting)
                {
                    FPSService.Instance.SetRecordingFPSAsync(videoFPS, true, false);
                }
            }
        }

        private bool ifAutoRecord;
        public bool IfAutoRecord
        {
            get { return ifAutoRecord; }
            set
            {
                if (value != ifAutoRecord)
                {
                    ifAutoRecord = value;
                    RaisePropertyChanged(() => this.IfAutoRecord);

                    if (!isSetting)
                    {
                        FPSService.Instance.SetRecordingAutomaticSetting(ifAutoRecord, true, false);
                    }
                }
            }
        }

        /// <summary>
        /// loadCodec defaults to true, so only the VMCapture(false) constructor skips the encoder
        /// load. codecsSyncRoot guards the refill in Init.
        /// </summary>
        private bool loadCodec = true;
        private ObservableCollection<string> codecs = new ObservableCollection<string>();
        private readonly object codecsSyncRoot = new object();
        public ObservableCollection<string> Codecs
        {
            get { return codecs; }
            set
            {
                if (codecs != value)
                {
                    codecs = value;
                    RaisePropertyChanged(() => this.Codecs);
                }
            }
        }

        private string currentCodec = string.Empty;
        public string CurrentCodec
        {
            get { return currentCodec; }
            set
            {
                // Null assignments are dropped without notification. For example, a non-Pro user
                // who picks "x264" gets "openh264" and ShowUpgradeInfo runs; if openh264 was
                // already current, nothing is raised or sent to the service. The redirect and
                // prompt come before the isSetting check, so they also happen during config loads.
                if (value != null)
                {
                    if (value.Equals("x264") && !IsPro)
                    {
                        value = "openh264";

                        ShowUpgradeInfo();
                    }

                    if (currentCodec != value)
                    {
                        currentCodec = value;

                        RaisePropertyChanged(() => this.CurrentCodec);

                        if (!isSetting)
                        {
                            FPSService.Instance.SetRecordingEncoderAsync(currentCodec, true, false);
                        }
                    }
                }
                
            }
        }

        public StreamingStatusShower StreamingStatusShower
        {
            // Returns the shared status singleton, so views bound to this model can show stream
            // and recording state.
            get { return GameCast.StreamingStatusShower.Instance; }
        }
    }
}
