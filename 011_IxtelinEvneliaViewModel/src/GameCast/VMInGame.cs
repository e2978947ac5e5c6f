/*
 * Keeps the in-game gamecast settings in step between the UI and FPSService. When the user changes
 * a property, the new value is pushed to FPSService. When FPSConfigManager raises a config change,
 * the value is copied back in under the isSetting flag, so it is not echoed to the service. The
 * capture, stream, webcam and FPS child view models are created on first access. InitModules
 * subscribes to config events and loads the current config, and Cleanup undoes this. Two static
 * registry helpers store first-use flags.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Evnelia.Services;
using Microsoft.Win32;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    public class VMInGame : ValidationBaseViewModel
    {
        VMStream vmStream;
        /// <summary>
        /// Unlike VmCapture and VmStream, this is not constructed here: the first read takes the
        /// instance from ViewModelLocator.GameCastFpsVM.
        /// </summary>
        public VMFpsIngame VmFps
        {
            get
            {
                if (vmFps == null)
                {
                    vmFps = ViewModelLocator.GameCastFpsVM;
                }

                return vmFps;
            }
            private set
            {
                vmFps = value;
                RaisePropertyChanged("VmFps");
            }
        }

        VMCapture vmCapture;
        public VMCapture VmCapture
        {
            get
            {
                if (vmCapture == null)
                {
                    vmCapture = new VMCapture(false);
                }

                return vmCapture;
            }
            private set
            {
                vmCapture = value;
                RaisePropertyChanged("VmCapture");
            }
        }

        public VMStream VmStream
        {
            get
            {
                if (vmStream == null)
                {
                    vmStream = new VMStream(false);
                }

                return vmStream;
            }
            private set
            {
                vmStream = value;
                RaisePropertyChanged("VmStream");
            }
        }

        VMWebcam vmWebcam;
        public VMWebcam VmWebcam
        {
            get
            {
                if (vmWebcam == null)
                {
                    vmWebcam = ViewModelLocator.GameCastWebcamVM;
                }

                return vmWebcam;
            }
            private set
            {
                vmWebcam = value;
                RaisePropertyChanged("VmWebcam");
            }
        }

        VMFpsIngame vmFps;
        /// <summary>
        /// Set to true only while SetConfig copies config values into properties. The setters check
        /// it so that applying a config change doesn't send each value straight back to FPSService.
        /// </summary>
        bool isSetting = false;
        bool isGameCastEnable;
        public bool IsGameCastEnable
        {
            get { return isGameCastEnable; }
            set
            {
                // Assigning the current value again does nothing, so no notification is raised and
                // no service call is made.
                if (isGameCastEnable != value)
                {
                    isGameCastEnable = value;
                    RaisePropertyChanged("IsGameCastEnable");
                    // Only a change made outside SetConfig starts the enable/disable call. A
                    // failed enable later sets this back to false with isSetting clear, which runs
                    // SetGameCastEnable(false) in turn.
                    if (!isSetting)
                    { SetGameCastEnable(isGameCastEnable); }
                }
            }
        }

        /// <summary>
        /// Starts true and goes false only while SetGameCastEnable is waiting on the service.
        /// </summary>
        bool isLoadingEnd = true;
        public bool IsLoadingEnd
        {
            get { return isLoadingEnd; }
            set
            {
                if (isLoadingEnd != value)
                {
                    isLoadingEnd = value;
                    RaisePropertyChanged("IsLoadingEnd");
                }
            }
        }

        bool isShowOverlay;
        public bool IsShowOverlay
        {
            get { return isShowOverlay; }
            set
            {
                if (isShowOverlay != value)
                {
                    isShowOverlay = value;
                    RaisePropertyChanged("IsShowOverlay");
                    if (!isSetting)
                    { FPSService.Instance.SetIsShowOverlayAsync(isShowOverlay, true, true); }
                }
            }
        }

        string showOverlayKey;
        public string ShowOverlayKey
        {
            get { return showOverlayKey; }
            set
            {
                if (showOverlayKey != value)
                {
                    showOverlayKey = value;
                    RaisePropertyChanged("ShowOverlayKey");
                    if (!isSetting)
                    {
                        // The new key is kept in the property either way; only the validation
                        // error differs. A false return marks ShowOverlayKey with "Occupy", and
                        // true clears the error.
                        if (FPSService.Instance.SetHotkey(showOverlayKey, HotkeyType.HIDE_OSD, true, false, true))
                        {
                            SetError("ShowOverlayKey", string.Empty);
                        }
                        else
                        {
                            SetError("ShowOverlayKey", "Occupy");
                        }
                    }
                    
                }
            }
        }

        bool allowSwitching;
        public bool AllowSwitching
        {
            get { return allowSwitching; }
            set
            {
                if (allowSwitching != value)
                {
                    allowSwitching = value;
                    RaisePropertyChanged("AllowSwitching");
                    if (!isSetting)
                    { FPSService.Instance.SetAllowGameSwitching(allowSwitching, true, false); }
                }
            }
        }

        bool recordOnlyGame;
        public bool RecordOnlyGame
        {
            get { return recordOnlyGame; }
            set
            {
                if (recordOnlyGame != value)
                {
                    recordOnlyGame = value;
                    RaisePropertyChanged("RecordOnlyGame");
                    if (!isSetting)
                    { FPSService.Instance.SetCaptureOnlyGame(recordOnlyGame, true, false); }
                }
            }
        }

        Action _showNewFeatureAction;
        public Action ShowNewFeatureAction
        {
            get
            {
                return _showNewFeatureAction;
            }
            set
            {
                _showNewFeatureAction = value;
            }
        }

        /// <summary>
        /// Construction subscribes to config events, loads the current config and creates the
        /// capture, stream and webcam children through their getters.
        /// </summary>
        public VMInGame()
        {
            this.InitModules();
        }

        /// <summary>
        /// Both config handlers are detached before the children are cleaned up, so later config
        /// changes no longer reach this instance until InitModules runs again.
        /// </summary>
        public override void Cleanup()
        {
            FPSConfigManager.CommonConfigChanged -= FPSConfigManager_CommonConfigChanged;
            FPSConfigManager.ShortcutKeyConfigChanged -= FPSConfigManager_ShortcutKeyConfigChanged;
            VmCapture.Cleanup();
            VmStream.Cleanup();
            VmWebcam.Cleanup();
            VmFps.Cleanup();
            base.Cleanup();
        }

        RelayCommand<IngameModuleKind> _showAdvancedCommand;
        public ICommand ShowAdvancedCommand
        {
            get
            {
                return _showAdvancedCommand ?? (_showAdvancedCommand = new RelayCommand<IngameModuleKind>(kind =>
                    {
                        switch (kind)
                        {
                            case IngameModuleKind.Stream:
                                break;
                            case IngameModuleKind.Webcam:
                                break;
                            case IngameModuleKind.Capture:
                                break;
                            case IngameModuleKind.Fps:
                                break;
                            default:
                                break;
                        }
                    }));
            }
        }

        public void ShowNewFeature()
        {
            if (_showNewFeatureAction != null)
            {
                _showNewFeatureAction();
            }
        }

        /// <summary>
        /// Refreshes modules and notifications first, then checks the first-use flag. The flag is
        /// empty when the key or value is missing, or when the read failed. In that case "1" is
        /// written and true returned, so later calls return false only if that write succeeded.
        /// </summary>
        public bool CheckIfFirstTimeTrival()
        {
            InitModules();
            RaiseAllProChange();
            string isFirstTimeUse = GetRegistryValue("FirstTimeUseCortex");
            if (string.IsNullOrEmpty(isFirstTimeUse))
            {
                WriteRegistryValue("FirstTimeUseCortex", "1");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same flag check as CheckIfFirstTimeTrival but under its own value name, and without
        /// reinitializing modules.
        /// </summary>
        public bool CheckIfFirstTimeStream()
        {
            string isFirstTimeUse = GetRegistryValue("FirstTimeUseStream");
            if (string.IsNullOrEmpty(isFirstTimeUse))
            {
                WriteRegistryValue("FirstTimeUseStream", "1");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Re-raises notifications on this instance and on the capture, stream and webcam children;
        /// VmFps is not included.
        /// </summary>
        public void RaiseAllProChange()
        {
            RaiseProChange();

            VmCapture.RaiseProChange();

            VmStream.RaiseProChange();

            VmWebcam.RaiseProChange();
        }

        /// <summary>
        /// RegistryView.Default makes the view follow the process bitness. A missing subkey, a
        /// missing value and a failed read all return an empty string, so callers can't tell them
        /// apart.
        /// </summary>
        public static string GetRegistryValue(string keyName)
        {
            try
            {
                using (RegistryKey localMachineX64View = RegistryKey.OpenBaseKey(
        RegistryHive.LocalMachine, RegistryView.Default))
                {
                    using (RegistryKey rk = localMachineX64View.OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex"))
                    {
                        if (rk == null) return string.Empty;
                        if (rk.GetValue(keyName) == null) return string.Empty;
                        return rk.GetValue(keyName).ToString();
                    }
                }
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("[VMInGame] GetRegistryValue failed.\r\n{0}", e));
                return string.Empty;
            }
        }

        /// <summary>
        /// CreateSubKey creates the path when it is absent. Any exception, such as lacking write
        /// access to LocalMachine, is only logged, so the caller gets no signal that the write
        /// failed.
        /// </summary>
        public static void WriteRegistryValue(string keyName, Object value)
        {
            try
            {
                using (RegistryKey localMachineX64View = RegistryKey.OpenBaseKey(
        RegistryHive.LocalMachine, RegistryView.Default))
                {
                    using (RegistryKey rk = localMachineX64View.CreateSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex"))
                    {
                        rk.SetValue(keyName, value);
                    }
                }
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("[VMInGame] WriteRegistryValue failed.\r\n{0}", e));
            }
        }

        /// <summary>
        /// Detaching before attaching means repeated calls, from the constructor,
        /// CheckIfFirstTimeTrival or a successful enable, leave exactly one subscription per event.
        /// </summary>
        void InitModules()
        {
            //Remove events to avoid duplicated
            FPSConfigManager.CommonConfigChanged -= FPSConfigManager_CommonConfigChanged;
            FPSConfigManager.ShortcutKeyConfigChanged -= FPSConfigManager_ShortcutKeyConfigChanged;

            FPSConfigManager.CommonConfigChanged += FPSConfigManager_CommonConfigChanged;
            FPSConfigManager.ShortcutKeyConfigChanged += FPSConfigManager_ShortcutKeyConfigChanged;
            // Both overloads run under isSetting, so loading the stored config updates the UI
            // without calling FPSService.
            SetConfig(FPSConfigManager.AllConfig.CommonConfig);
            SetConfig(FPSConfigManager.AllConfig.ShortcutKeyConfig);
            VmCapture.InitEvent();
            VmStream.InitEvent();
            VmWebcam.InitEvent();
        }

        /// <summary>
        /// A null config is ignored and leaves the current values as they are.
        /// </summary>
        void SetConfig(CommonConfig config)
        {
            if (config != null)
            {
                // Without this flag, assigning IsGameCastEnable here would start a real enable or
                // disable call.
                isSetting = true;
                IsGameCastEnable = config.IsEnableGamecast;
                IsShowOverlay = config.IsShowOverlay;
                AllowSwitching = config.AllowGameSwitching;
                RecordOnlyGame = config.OnlyCaptureGame;
                isSetting = false;
            }
        }

        /// <summary>
        /// Uses the same isSetting guard as the CommonConfig overload, so the hotkey is shown
        /// without re-registering it or touching its validation error.
        /// </summary>
        void SetConfig(ShortcutKeyConfig config)
        {
            isSetting = true;
            ShowOverlayKey = config.ShowHideOverlayHotkey;
            isSetting = false;
        }

        /// <summary>
        /// Sends an analytics hit and clears IsLoadingEnd, then awaits the service. On success,
        /// enabling reinitializes and refreshes the modules while disabling runs Cleanup.
        /// IsLoadingEnd returns to true on every path that completes.
        /// </summary>
        async void SetGameCastEnable(bool isEnable)
        {
            if (isEnable)
            {
                IxtelinCortex.GoogleAnalytics.CortexGAHitsTracker.Instance.SendEnableGamecasterHitAsync();
            }
            else
            {
                IxtelinCortex.GoogleAnalytics.CortexGAHitsTracker.Instance.SendDisableGamecasterHitAsync();
            }
            IsLoadingEnd = false;
            bool isSucc = await FPSService.Instance.EnableGamecastAsync(isEnable,false);
            if (!isSucc)
            {
                // Example: the user switches this on and the service returns false. The property
                // goes back to false, which sends a disable hit and a disable call through the
                // setter.
                IsGameCastEnable = false;
            }
            else
            {
                if (isEnable)
                {
                    this.InitModules();
                    if (VmWebcam != null)
                    {
                        try
                        {
                            // Any exception from the device scan is swallowed, so
                            // RaiseAllProChange and the IsLoadingEnd reset still run.
                            VmWebcam.ScanSimbaDevice();
                        }
                        catch { }
                    }
                    RaiseAllProChange();
                }
                else
                {
                    // After this, config change events no longer update this view model until a
                    // later enable runs InitModules.
                    this.Cleanup();
                }
                
            }
            IsLoadingEnd = true;
        }

        /// <summary>
        /// Each config event simply reapplies the new values through the matching SetConfig
        /// overload, under the isSetting guard.
        /// </summary>
        void FPSConfigManager_CommonConfigChanged(object sender, CommonConfig e)
        {
            this.SetConfig(e);
        }

        void FPSConfigManager_ShortcutKeyConfigChanged(object sender, ShortcutKeyConfig e)
        {
            this.SetConfig(e);
        }
    }
}
