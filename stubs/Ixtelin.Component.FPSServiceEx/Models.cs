// Stand-in for the maker's capture/streaming engine client (Ixtelin.Component.FPSServiceEx): its configuration model.
using System;
using System.Collections.Generic;
using System.IO;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Component.FPSServiceEx.Models
{
    public enum HotkeyType
    {
        AudioRecording,
        HIDE_OSD,
        ShowHideOverlay,
        ClickableOverlayHotkey,
        TakeScreenshotHotkey,
        Screenshot,
        StartStopRecordVideo,
        RecordingSwitch,
        MuteSystemAudioHotkey,
        ShowHideFPSHotkey,
        ShowHideStreamHotkey,
        ShowHideWebCamHotkey,
        ShowHideBRBHotkey,
        ShowHideAnnotation,
        PushToTalkHotkey,
        MuteMicHotkey,
        ShowHideTwitchChatHotkey,
        ShowHideTwitchCommercialHotkey
    }

    public enum ScreenshotMode
    {
        FullScreen,
        ActiveWindow
    }

    public enum IngameModuleKind
    {
        Stream,
        Webcam,
        Capture,
        Fps
    }

    public class GameTitleInfo
    {
        public string GameName { get; set; }
    }

    public class AllConfig
    {
        public CommonConfig CommonConfig { get; set; } = new CommonConfig();
        public StreamingConfig StreamingConfig { get; set; } = new StreamingConfig();
        public CaptureConfig CaptureConfig { get; set; } = new CaptureConfig();
        public ShortcutKeyConfig ShortcutKeyConfig { get; set; } = new ShortcutKeyConfig();
    }

    public class CommonConfig
    {
        public bool IsEnableGamecast { get; set; }
        public bool IsShowOverlay { get; set; } = true;
        public bool AllowGameSwitching { get; set; } = true;
        public bool OnlyCaptureGame { get; set; } = true;
        public bool IsShowBRB { get; set; }
        public bool IsShowWatermark { get; set; }
        public string BRBImagePath { get; set; }
        public string WaterMarkImagePath { get; set; }
    }

    public class ChatColor
    {
        public string NameColor { get; set; } = "#FF44D62C";
        public string TextColor { get; set; } = "#FFFFFFFF";
    }

    public class StreamingConfig
    {
        public string Hotkey { get; set; } = "";
        public bool SaveCopyToLocal { get; set; }
        public bool IsDelay { get; set; }
        public int Delay { get; set; }
        public int TimeoutMilliSeconds { get; set; } = 30000;
        public ChatColor ChatColor { get; set; } = new ChatColor();
        public Resolution VideoResolution { get; set; } = Resolution.Resolution720p;
        public Quality StreamingQuality { get; set; } = Quality.High;
        public int FPS { get; set; } = 30;
        public bool UseAutomaticSetting { get; set; } = true;
        public string EncoderName { get; set; }
        public List<Account.StreamingAccount> Accounts { get; set; } = new List<Account.StreamingAccount>();
    }

    public class ScreenshotConfig
    {
        public string Hotkey { get; set; } = "";
        public ImageType ImageType { get; set; } = ImageType.PNG;
        public ScreenshotMode Mode { get; set; } = ScreenshotMode.FullScreen;
        public string SaveDirectory { get; set; }
    }

    public class VideoCaptureConfig
    {
        public string Hotkey { get; set; } = "";
        public Quality Quality { get; set; } = Quality.High;
        public Resolution VideoResolution { get; set; } = Resolution.Original;
        public int FPS { get; set; } = 30;
        public bool UseAutomaticSetting { get; set; } = true;
        public string EncoderName { get; set; }
    }

    public class CaptureConfig
    {
        public string SaveDirectory { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "Gamecaster");
        public ScreenshotConfig ScreenshotConfig { get; set; } = new ScreenshotConfig();
        public VideoCaptureConfig VideoCaptureConfig { get; set; } = new VideoCaptureConfig();
    }

    public class ShortcutKeyConfig
    {
        public string ShowHideOverlayHotkey { get; set; } = "";
        public string ClickableOverlayHotkey { get; set; } = "";
        public string ScreenshotHotkey { get; set; } = "";
        public string VideoCaptureHotKey { get; set; } = "";
        public string StartStopStreamHotkey { get; set; } = "";
        public string MuteSystemAudioHotkey { get; set; } = "";
        public string ShowHideFpsHotkey { get; set; } = "";
        public string ShowHideWebcamHotkey { get; set; } = "";
        public string ShowHideBRBHotkey { get; set; } = "";
        public string ShowHideAnnotationHotkey { get; set; } = "";
        public string PushToTalkHotkey { get; set; } = "";
        public string MuteMicHotkey { get; set; } = "";
        public string ShowHideTwitchChatHotkey { get; set; } = "";
        public string ShowHideTwitchCommercialHotkey { get; set; } = "";
    }
}

namespace Ixtelin.Component.FPSServiceEx.Models.Account
{
    public class StreamingAccount
    {
        public string Name { get; set; }
        public StreamingPlatform Platform { get; set; }
        public bool IsSelected { get; set; }
    }
}
