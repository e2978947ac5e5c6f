// Stand-in for the maker's capture/streaming engine client (Ixtelin.Component.FPSServiceEx). A plain stand-in: there is
// no capture engine or in-game overlay here, so nothing is ever streamed or recorded and no streaming platform can be
// logged in to. It keeps the engine's settings (FPSConfigManager, a JSON file), checks hotkeys for clashes, and lists
// the encoders whose libraries are beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Model.System;
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx
{
    public static class FPSConfigManager
    {
        private static readonly object sync = new object();
        private static AllConfig allConfig;

        /// <summary>The settings file; LocalApplicationData\Ixtelin\FPSServiceEx\config.json unless set.</summary>
        public static string ConfigPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ixtelin", "FPSServiceEx", "config.json");

        public static string DefaultBRBPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "BRB.png"); } }
        public static string DefaultWatermarkPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Watermark.png"); } }

        public static event EventHandler<CommonConfig> CommonConfigChanged;
        public static event EventHandler<StreamingConfig> StreamingConfigChanged;
        public static event EventHandler<CaptureConfig> CaptureConfigChanged;
        public static event EventHandler<ShortcutKeyConfig> ShortcutKeyConfigChanged;

        public static AllConfig AllConfig
        {
            get
            {
                lock (sync)
                {
                    if (allConfig == null)
                        allConfig = Load();
                    return allConfig;
                }
            }
        }

        private static AllConfig Load()
        {
            AllConfig config = null;
            try
            {
                if (File.Exists(ConfigPath))
                    config = JsonConvert.DeserializeObject<AllConfig>(File.ReadAllText(ConfigPath));
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
            {
            }
            config = config ?? new AllConfig();
            config.CommonConfig.BRBImagePath = config.CommonConfig.BRBImagePath ?? DefaultBRBPath;
            config.CommonConfig.WaterMarkImagePath = config.CommonConfig.WaterMarkImagePath ?? DefaultWatermarkPath;
            return config;
        }

        internal static void Save()
        {
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
                File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(AllConfig, Formatting.Indented));
            }
        }

        internal static void RaiseCommon() { CommonConfigChanged?.Invoke(null, AllConfig.CommonConfig); }
        internal static void RaiseStreaming() { StreamingConfigChanged?.Invoke(null, AllConfig.StreamingConfig); }
        internal static void RaiseCapture() { CaptureConfigChanged?.Invoke(null, AllConfig.CaptureConfig); }
        internal static void RaiseShortcutKey() { ShortcutKeyConfigChanged?.Invoke(null, AllConfig.ShortcutKeyConfig); }
    }

    public sealed class FPSService
    {
        private static readonly FPSService instance = new FPSService();
        private List<string> encoders;

        public static FPSService Instance { get { return instance; } }

        private FPSService()
        {
        }

        public event EventHandler<StreamingStatus> StreamingStatusChanged;
        public event EventHandler<RecordingStatus> RecordingStatusChanged;
        public event EventHandler<string> GameChanged;

        /// <summary>Never true here: there is no engine to stream or record.</summary>
        public bool IsStreaming { get { return false; } }
        public bool IsRecording { get { return false; } }
        public GameTitleInfo LastGameTitleInfo { get; private set; }

        public TimeSpan GetStreamingTime() { return TimeSpan.Zero; }
        public TimeSpan GetRecordingTime() { return TimeSpan.Zero; }
        public Task<bool> StopStreamingAsync() { return Task.FromResult(true); }
        public Task<bool> StopRecordingAsync() { return Task.FromResult(true); }

        /// <summary>The encoders whose libraries are beside the program (x264, OpenH264), found anew.</summary>
        public Task<List<string>> GetEncoderListAsync()
        {
            return Task.Run(() =>
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                string[] files = Directory.Exists(root) ? Directory.GetFiles(root, "*.dll", SearchOption.AllDirectories).Select(f => Path.GetFileName(f).ToLowerInvariant()).ToArray() : new string[0];
                var found = new List<string>();
                if (files.Any(f => f.StartsWith("libx264")))
                    found.Add("x264");
                if (files.Any(f => f.StartsWith("openh264")))
                    found.Add("OpenH264");
                encoders = found;
                return new List<string>(found);
            });
        }

        /// <summary>The encoder list found last, or found now when there is none yet.</summary>
        public async Task<List<string>> GetCacheEncoderListAsync()
        {
            List<string> cached = encoders;
            return cached != null ? new List<string>(cached) : await GetEncoderListAsync();
        }

        public Task<bool> EnableGamecastAsync(bool enable, bool save)
        {
            return Task.FromResult(Common(c => c.IsEnableGamecast = enable, save, true));
        }

        /// <summary>Always false: no streaming platform's log-in can be reached from this stand-in.</summary>
        public Task<bool> LoginStreamingPlatformAsync(StreamingPlatform platform)
        {
            return Task.FromResult(false);
        }

        public Task<bool> DeleteCurrentStreamingAccountAsync()
        {
            return Task.FromResult(Streaming(c => c.Accounts.RemoveAll(a => a.IsSelected), true, true));
        }

        /// <summary>Sets one hotkey. With checkOccupied, a key that another hotkey already holds is refused (false).</summary>
        public bool SetHotkey(string key, HotkeyType type, bool save, bool raiseChanged, bool checkOccupied)
        {
            key = key ?? string.Empty;
            AllConfig all = FPSConfigManager.AllConfig;
            string slot = Slot(type);
            if (checkOccupied && key.Length > 0 && Slots(all).Any(s => s.Key != slot && string.Equals(s.Value, key, StringComparison.OrdinalIgnoreCase)))
                return false;
            ShortcutKeyConfig keys = all.ShortcutKeyConfig;
            switch (slot)
            {
                case "overlay": keys.ShowHideOverlayHotkey = key; break;
                case "clickable": keys.ClickableOverlayHotkey = key; break;
                case "screenshot": keys.ScreenshotHotkey = key; all.CaptureConfig.ScreenshotConfig.Hotkey = key; break;
                case "record": keys.VideoCaptureHotKey = key; all.CaptureConfig.VideoCaptureConfig.Hotkey = key; break;
                case "stream": keys.StartStopStreamHotkey = key; all.StreamingConfig.Hotkey = key; break;
                case "systemAudio": keys.MuteSystemAudioHotkey = key; break;
                case "fps": keys.ShowHideFpsHotkey = key; break;
                case "webcam": keys.ShowHideWebcamHotkey = key; break;
                case "brb": keys.ShowHideBRBHotkey = key; break;
                case "annotation": keys.ShowHideAnnotationHotkey = key; break;
                case "pushToTalk": keys.PushToTalkHotkey = key; break;
                case "mic": keys.MuteMicHotkey = key; break;
                case "chat": keys.ShowHideTwitchChatHotkey = key; break;
                case "commercial": keys.ShowHideTwitchCommercialHotkey = key; break;
            }
            Done(save, raiseChanged, FPSConfigManager.RaiseShortcutKey);
            if (raiseChanged && (slot == "screenshot" || slot == "record"))
                FPSConfigManager.RaiseCapture();
            if (raiseChanged && slot == "stream")
                FPSConfigManager.RaiseStreaming();
            return true;
        }

        public void RestoreHotkeyConfig(bool save, bool raiseChanged)
        {
            AllConfig all = FPSConfigManager.AllConfig;
            all.ShortcutKeyConfig = new ShortcutKeyConfig();
            all.StreamingConfig.Hotkey = string.Empty;
            all.CaptureConfig.ScreenshotConfig.Hotkey = string.Empty;
            all.CaptureConfig.VideoCaptureConfig.Hotkey = string.Empty;
            Done(save, raiseChanged, FPSConfigManager.RaiseShortcutKey);
        }

        public Task<bool> SetIsShowOverlayAsync(bool value, bool save, bool raiseChanged) { return Task.FromResult(Common(c => c.IsShowOverlay = value, save, raiseChanged)); }
        public bool SetAllowGameSwitching(bool value, bool save, bool raiseChanged) { return Common(c => c.AllowGameSwitching = value, save, raiseChanged); }
        public bool SetCaptureOnlyGame(bool value, bool save, bool raiseChanged) { return Common(c => c.OnlyCaptureGame = value, save, raiseChanged); }
        public Task<bool> SetIsShowBRBAsync(bool value, bool save, bool raiseChanged) { return Task.FromResult(Common(c => c.IsShowBRB = value, save, raiseChanged)); }
        public Task<bool> SetIsShowWatermarkAsync(bool value, bool save, bool raiseChanged) { return Task.FromResult(Common(c => c.IsShowWatermark = value, save, raiseChanged)); }
        public Task<bool> SetBRBAsync(string path, bool save, bool raiseChanged) { return Task.FromResult(Common(c => c.BRBImagePath = path, save, raiseChanged)); }
        public Task<bool> SetWatermarkAsync(string path, bool save, bool raiseChanged) { return Task.FromResult(Common(c => c.WaterMarkImagePath = path, save, raiseChanged)); }

        public Task<bool> SetStreamingCopyToLocalAsync(bool value, bool save, bool raiseChanged) { return Task.FromResult(Streaming(c => c.SaveCopyToLocal = value, save, raiseChanged)); }
        public bool SetStreamingIsDelay(bool value, bool save, bool raiseChanged) { return Streaming(c => c.IsDelay = value, save, raiseChanged); }
        public Task<bool> SetStreamingDelayAsync(int seconds, bool save, bool raiseChanged) { return Task.FromResult(Streaming(c => c.Delay = seconds, save, raiseChanged)); }
        public Task<bool> SetStreamingTimeoutAsync(int milliseconds, bool save, bool raiseChanged) { return Task.FromResult(Streaming(c => c.TimeoutMilliSeconds = milliseconds, save, raiseChanged)); }
        public Task<bool> SetStreamingResolutionAsync(Resolution value, bool save, bool raiseChanged) { return Task.FromResult(Streaming(c => c.VideoResolution = value, save, raiseChanged)); }
        public Task<bool> SetStreamingQualityAsync(Quality value, bool save, bool raiseChanged) { return Task.FromResult(Streaming(c => c.StreamingQuality = value, save, raiseChanged)); }
        public Task<bool> SetStreamingEncoderAsync(string value, bool save, bool raiseChanged) { return Task.FromResult(Streaming(c => c.EncoderName = value, save, raiseChanged)); }
        public Task<bool> SetStreamingFPSAsync(int value, bool save, bool raiseChanged) { return Task.FromResult(Streaming(c => c.FPS = value, save, raiseChanged)); }
        public bool SetStreamingAutomaticSetting(bool value, bool save, bool raiseChanged) { return Streaming(c => c.UseAutomaticSetting = value, save, raiseChanged); }
        public Task<bool> SetChatNameColorAsync(string value, bool save, bool raiseChanged) { return Task.FromResult(Streaming(c => c.ChatColor.NameColor = value, save, raiseChanged)); }
        public Task<bool> SetChatTextColorAsync(string value, bool save, bool raiseChanged) { return Task.FromResult(Streaming(c => c.ChatColor.TextColor = value, save, raiseChanged)); }

        public bool SetSaveDirectory(string path, bool save, bool raiseChanged) { return Capture(c => c.SaveDirectory = path, save, raiseChanged); }
        public bool SetScreenshotDirectory(string path, bool save, bool raiseChanged) { return Capture(c => c.ScreenshotConfig.SaveDirectory = path, save, raiseChanged); }
        public bool SetScreenshotImageType(ImageType value, bool save, bool raiseChanged) { return Capture(c => c.ScreenshotConfig.ImageType = value, save, raiseChanged); }
        public bool SetScreenshotMode(ScreenshotMode value, bool save, bool raiseChanged) { return Capture(c => c.ScreenshotConfig.Mode = value, save, raiseChanged); }
        public Task<bool> SetRecordingResolutionAsync(Resolution value, bool save, bool raiseChanged) { return Task.FromResult(Capture(c => c.VideoCaptureConfig.VideoResolution = value, save, raiseChanged)); }
        public Task<bool> SetRecordingQualityAsync(Quality value, bool save, bool raiseChanged) { return Task.FromResult(Capture(c => c.VideoCaptureConfig.Quality = value, save, raiseChanged)); }
        public Task<bool> SetRecordingFPSAsync(int value, bool save, bool raiseChanged) { return Task.FromResult(Capture(c => c.VideoCaptureConfig.FPS = value, save, raiseChanged)); }
        public bool SetRecordingAutomaticSetting(bool value, bool save, bool raiseChanged) { return Capture(c => c.VideoCaptureConfig.UseAutomaticSetting = value, save, raiseChanged); }
        public Task<bool> SetRecordingEncoderAsync(string value, bool save, bool raiseChanged) { return Task.FromResult(Capture(c => c.VideoCaptureConfig.EncoderName = value, save, raiseChanged)); }

        private static bool Common(Action<CommonConfig> change, bool save, bool raiseChanged)
        {
            change(FPSConfigManager.AllConfig.CommonConfig);
            return Done(save, raiseChanged, FPSConfigManager.RaiseCommon);
        }

        private static bool Streaming(Action<StreamingConfig> change, bool save, bool raiseChanged)
        {
            change(FPSConfigManager.AllConfig.StreamingConfig);
            return Done(save, raiseChanged, FPSConfigManager.RaiseStreaming);
        }

        private static bool Capture(Action<CaptureConfig> change, bool save, bool raiseChanged)
        {
            change(FPSConfigManager.AllConfig.CaptureConfig);
            return Done(save, raiseChanged, FPSConfigManager.RaiseCapture);
        }

        private static bool Done(bool save, bool raiseChanged, Action raise)
        {
            if (save)
            {
                try { FPSConfigManager.Save(); }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { return false; }
            }
            if (raiseChanged)
                raise();
            return true;
        }

        private static string Slot(HotkeyType type)
        {
            switch (type)
            {
                case HotkeyType.HIDE_OSD:
                case HotkeyType.ShowHideOverlay: return "overlay";
                case HotkeyType.ClickableOverlayHotkey: return "clickable";
                case HotkeyType.TakeScreenshotHotkey:
                case HotkeyType.Screenshot: return "screenshot";
                case HotkeyType.StartStopRecordVideo:
                case HotkeyType.RecordingSwitch: return "record";
                case HotkeyType.AudioRecording:
                case HotkeyType.ShowHideStreamHotkey: return "stream";
                case HotkeyType.MuteSystemAudioHotkey: return "systemAudio";
                case HotkeyType.ShowHideFPSHotkey: return "fps";
                case HotkeyType.ShowHideWebCamHotkey: return "webcam";
                case HotkeyType.ShowHideBRBHotkey: return "brb";
                case HotkeyType.ShowHideAnnotation: return "annotation";
                case HotkeyType.PushToTalkHotkey: return "pushToTalk";
                case HotkeyType.MuteMicHotkey: return "mic";
                case HotkeyType.ShowHideTwitchChatHotkey: return "chat";
                default: return "commercial";
            }
        }

        private static IEnumerable<KeyValuePair<string, string>> Slots(AllConfig all)
        {
            ShortcutKeyConfig k = all.ShortcutKeyConfig;
            yield return new KeyValuePair<string, string>("overlay", k.ShowHideOverlayHotkey);
            yield return new KeyValuePair<string, string>("clickable", k.ClickableOverlayHotkey);
            yield return new KeyValuePair<string, string>("screenshot", k.ScreenshotHotkey);
            yield return new KeyValuePair<string, string>("record", k.VideoCaptureHotKey);
            yield return new KeyValuePair<string, string>("stream", k.StartStopStreamHotkey);
            yield return new KeyValuePair<string, string>("systemAudio", k.MuteSystemAudioHotkey);
            yield return new KeyValuePair<string, string>("fps", k.ShowHideFpsHotkey);
            yield return new KeyValuePair<string, string>("webcam", k.ShowHideWebcamHotkey);
            yield return new KeyValuePair<string, string>("brb", k.ShowHideBRBHotkey);
            yield return new KeyValuePair<string, string>("annotation", k.ShowHideAnnotationHotkey);
            yield return new KeyValuePair<string, string>("pushToTalk", k.PushToTalkHotkey);
            yield return new KeyValuePair<string, string>("mic", k.MuteMicHotkey);
            yield return new KeyValuePair<string, string>("chat", k.ShowHideTwitchChatHotkey);
            yield return new KeyValuePair<string, string>("commercial", k.ShowHideTwitchCommercialHotkey);
        }
    }
}
