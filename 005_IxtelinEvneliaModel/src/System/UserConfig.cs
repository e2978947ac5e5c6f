/*
 * Per-user settings record grouped by feature, plus a small network-status message type. The
 * constructor supplies feature defaults, and members it skips keep their type defaults. Clone
 * makes a shallow copy of every property, while IsGeneralEquals compares only a small subset, so
 * callers choose between a full copy and a partial comparison. Nothing here checks hotkey strings,
 * paths or numbers; values are stored as given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Model.System
{
    /// <summary>
    /// The attribute marks the whole field set, including the private backing fields declared
    /// below, for runtime serialization.
    /// </summary>
    [Serializable]
    public class UserConfig
    {
        #region Auto Boost
        public bool AutoBoost { get; set; }
        #endregion

        #region Game Mode
        public string SwitchToGameModeHotkey { get; set; }
        #endregion

        #region Normal Mode
        public string BackToNormalModeHotkey { get; set; }
        #endregion

        #region Exit To Game Desktop
        public string ExitToGameDesktopHotkey { get; set; }
        #endregion

        #region Boost Mode
        public BoostMode BoostMode { get; set; }
        #endregion

        #region Tweak
        public string FPSConfig { get; set; }

        public bool EnableBenchmarking { get; set; }
        public string BenchmarkingHotkey { get; set; }
        public FpsPosition FpsPosition { get; set; }
        public bool TweakExpertMode { get; set; }
        #endregion

        #region Screenshot
        public bool EnableScreenshot { get; set; }
        public string ScreenshotHotkey { get; set; }
        public string ScreenshotLocation { get; set; }
        public ImageType ScreenshotImageType { get; set; }
        #endregion

        #region Video Capture
        public bool EnableVideoCapture { get; set; }
        public string VideoLocation { get; set; }
        public string VideoHotkey { get; set; }
        public string VideoRecordResolution { get; set; }
        public string VideoRecordQuality { get; set; }
        public int VideoRecordFPS { get; set; }
        public int VideoAudioDevice { get; set; }


        #endregion

        #region Virtual Keyboard
        public bool AutoShowVirtualKeyboard { get; set; }
        #endregion

        #region Sound
        public bool EnableSound { get; set; }
        #endregion

        #region Controller
        public bool ShowGamepadWhenControllerAttached { get; set; }
        public bool LaunchKelWhenControllerConnected { get; set; }
        #endregion

        #region Util
        /// <summary>
        /// Backing fields for two properties declared further down; their accessors add no logic.
        /// </summary>
        private string _latestCortexUpdateNotificationVersion;
        private bool _isShowWishlistNotification;


        /// <summary>
        /// Members not set here keep type defaults: TweakExpertMode and ManualOfflineMode false,
        /// FPSConfig and VideoRecordQuality null, VideoAudioDevice and TotalApplicationCount 0,
        /// both hidden-feature lists null, LastWindowState Normal.
        /// </summary>
        public UserConfig()
        {
            AutoShowVirtualKeyboard = false;
            EnableSound = true;
            ShowGamepadWhenControllerAttached = true;
            LaunchKelWhenControllerConnected = true;

            AutoBoost = true;
            // Hotkeys are kept as strings of two numbers joined by a plus sign; this class never
            // parses them.
            SwitchToGameModeHotkey = "3+45";
            BackToNormalModeHotkey = "3+61";
            ExitToGameDesktopHotkey = "1+101";
            BoostMode = BoostMode.Auto;
            EnableBenchmarking = true;
            BenchmarkingHotkey = "3+49";
            FpsPosition = FpsPosition.LeftTop;
            EnableScreenshot = true;
            ScreenshotHotkey = "3+59";
            // Paths are built under the Personal (Documents) folder, e.g. D:\Docs gives
            // D:\Docs\Ixtelin\Screenshots; the folders are only named here, not created.
            ScreenshotLocation = string.Format("{0}\\Ixtelin\\Screenshots", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            ScreenshotImageType = ImageType.BMP;
            EnableVideoCapture = true;
            VideoHotkey = "3+65";
            VideoLocation = string.Format("{0}\\Ixtelin\\Videos", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            VideoRecordResolution = "360p";
            VideoRecordFPS = 60;
            // Language follows the installed UI culture of the system, not the culture of the
            // current thread.
            Language = LanguageTypeExtension.ToLanguage(CultureInfo.InstalledUICulture);
            IsAutoSync = true;

            IsOpenSuspensionWindow = true;
            // (NaN, NaN) marks a suspension window position that has not been chosen yet.
            SuspensionWindowLocation = new Point(double.NaN, double.NaN);

        }

        #region IsOpenSuspensionWindow

        public bool IsOpenSuspensionWindow { get; set; }
        public Point SuspensionWindowLocation { get; set; }

        #endregion

        /// <summary>
        /// The object initializer runs the constructor first and then overwrites every property, so
        /// no constructor default survives; the two hidden-feature lists are shared by reference,
        /// so changing one config's list changes the clone's too.
        /// </summary>
        public UserConfig Clone()
        {
            return new UserConfig
            {
                AutoBoost = AutoBoost,
                SwitchToGameModeHotkey = SwitchToGameModeHotkey,
                BackToNormalModeHotkey = BackToNormalModeHotkey,
                ExitToGameDesktopHotkey = ExitToGameDesktopHotkey,
                BoostMode = BoostMode,
                EnableBenchmarking = EnableBenchmarking,
                BenchmarkingHotkey = BenchmarkingHotkey,
                FpsPosition = FpsPosition,
                TweakExpertMode = TweakExpertMode,
                EnableScreenshot = EnableScreenshot,
                ScreenshotHotkey = ScreenshotHotkey,
                ScreenshotLocation = ScreenshotLocation,
                ScreenshotImageType = ScreenshotImageType,
                EnableVideoCapture = EnableVideoCapture,
                VideoLocation = VideoLocation,
                VideoHotkey = VideoHotkey,
                VideoRecordResolution = VideoRecordResolution,
                VideoRecordQuality = VideoRecordQuality,
                VideoRecordFPS = VideoRecordFPS,
                VideoAudioDevice = VideoAudioDevice,
                AutoShowVirtualKeyboard = AutoShowVirtualKeyboard,
                EnableSound = EnableSound,
                ShowGamepadWhenControllerAttached = ShowGamepadWhenControllerAttached,
                LaunchKelWhenControllerConnected = LaunchKelWhenControllerConnected,
                Language = Language,
                ManualOfflineMode = ManualOfflineMode,
                IsAutoSync = IsAutoSync,
                TotalApplicationCount = TotalApplicationCount,
                LastWindowState = LastWindowState,

                IsOpenSuspensionWindow = IsOpenSuspensionWindow,
                SuspensionWindowLocation = SuspensionWindowLocation,
                FPSConfig = FPSConfig,
                LatestCortexUpdateNotificationVersion = LatestCortexUpdateNotificationVersion,
                IsShowWishlistNotification = IsShowWishlistNotification,
                HiddenFeatureIntroList = HiddenFeatureIntroList,
                HiddenFeatureGuideList = HiddenFeatureGuideList,
            };
        }

        /// <summary>
        /// Compares only the general settings: the four toggles and the suspension window state.
        /// Hotkeys, capture, language and the rest are ignored, so configs differing only there
        /// still match; null gives false.
        /// </summary>
        public bool IsGeneralEquals(UserConfig cfg)
        {
            if (cfg == null)
            {
                return false;
            }
            // Point.Equals compares coordinates with double.Equals, which treats NaN as equal to
            // NaN, so two unset (NaN, NaN) locations match where the == operator would report them
            // unequal.
            if (cfg.AutoShowVirtualKeyboard == AutoShowVirtualKeyboard
                && cfg.EnableSound == EnableSound
                && cfg.ShowGamepadWhenControllerAttached == ShowGamepadWhenControllerAttached
                && cfg.LaunchKelWhenControllerConnected == LaunchKelWhenControllerConnected

                && cfg.IsOpenSuspensionWindow == IsOpenSuspensionWindow
                && Point.Equals(cfg.SuspensionWindowLocation, SuspensionWindowLocation)
                )
            {
                return true;
            }
            return false;
        }

        #endregion

        public string LatestCortexUpdateNotificationVersion
        {
            get { return _latestCortexUpdateNotificationVersion; }
            set { _latestCortexUpdateNotificationVersion = value; }
        }

        public bool IsShowWishlistNotification
        {
            get { return _isShowWishlistNotification; }
            set { _isShowWishlistNotification = value; }
        }

        public LanguageType Language { get; set; }
        public bool ManualOfflineMode { get; set; }
        public bool IsAutoSync { get; set; }
        public int TotalApplicationCount { get; set; }

        private WindowState _lastWindowState;
        public WindowState LastWindowState
        {
            get { return _lastWindowState; }
            set { _lastWindowState = value; }
        }

        public List<string> HiddenFeatureIntroList { get; set; }
        public List<int> HiddenFeatureGuideList { get; set; }
    }

    /// <summary>
    /// Pairs a NetworkStatus with whether offline mode was chosen by hand; the parameterless
    /// constructor leaves Status at its enum default and the flag false.
    /// </summary>
    public class NetworkChangedNotifyMessage
    {
        public NetworkStatus Status { get; set; }
        public bool IsManualOfflineMode { get; set; }

        public NetworkChangedNotifyMessage()
        {

        }

        public NetworkChangedNotifyMessage(NetworkStatus networkStatus, bool isManualOfflineMode)
        {
            Status = networkStatus;
            IsManualOfflineMode = isManualOfflineMode;
        }
    }
}
