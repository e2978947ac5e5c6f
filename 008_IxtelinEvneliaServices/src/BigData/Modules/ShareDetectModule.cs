/*
 * Records screenshot, video capture, sharing and capture-settings events into five in-memory
 * lists, one per event kind, and writes each non-empty list to its own Avro file under the base
 * module's Directory. Each recording method builds a model, usually stamped with the current UTC
 * time from DCSFormater, and appends it to its list. The sharing and settings methods then await
 * the base class's TrySerializeAvroDataToFileAync, while CaptureScreenshot and CaptureVideo only
 * append and wait for a later write. SerializeAvroDataToFileAync starts one dcsService write per
 * non-empty list, all using the shared DCSService.Metas. No list is cleared in this class.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;            

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    internal class ShareDetectModule : BaseDetectModule, IShareDetectModule
    {
        #region Fields

        /// <summary>
        /// Each cache has its own file name, combined with Directory at write time, so up to five
        /// files can be produced.
        /// </summary>
        private const string CaptureScreenshotAvroFileName = @"CaptureScreenshot.avro";
        private const string CaptureVideoAvroFileName = @"CaptureVideo.avro";
        private const string SharingAvroFileName = @"Sharing.avro";
        private const string ScreenshotSettingAvroFileName = @"ScreenshotSetting.avro";
        private const string VideoSettingAvroFileName = @"VideoSetting.avro";

        #region Caches

        /// <summary>
        /// These lists only grow here; SerializeAvroDataToFileAync passes each whole list, with
        /// every entry so far, to dcsService.
        /// </summary>
        private IList<CaptureScreenshot> _captureScreenshots = new List<CaptureScreenshot>();
        private IList<CaptureVideo> _captureVideos = new List<CaptureVideo>();
        private IList<Sharing> _sharings = new List<Sharing>();
        private IList<ScreenshotSetting> _screenshotSettings = new List<ScreenshotSetting>();
        private IList<VideoSetting> _videoSettings = new List<VideoSetting>();

        #endregion

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// All five paths are built first, even for empty lists, but only non-empty caches get a
        /// write task. For example, if only _sharings holds two entries, tasks holds one write of
        /// both to Sharing.avro, and the returned task completes when that write does.
        /// </summary>
        public override Task SerializeAvroDataToFileAync()
        {
            var captureScreenshotAvroFilePath = Path.Combine(Directory, CaptureScreenshotAvroFileName);
            var captureVideoAvroFilePath = Path.Combine(Directory, CaptureVideoAvroFileName);
            var sharingAvroFilePath = Path.Combine(Directory, SharingAvroFileName);
            var screenshotSettingAvroFilePath = Path.Combine(Directory, ScreenshotSettingAvroFileName);
            var videoSettingAvroFilePath = Path.Combine(Directory, VideoSettingAvroFileName);

            var tasks = new List<Task>();
            if (_captureScreenshots.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_captureScreenshots, DCSService.Metas, captureScreenshotAvroFilePath));
            }
            if (_captureVideos.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_captureVideos, DCSService.Metas, captureVideoAvroFilePath));
            }
            if (_sharings.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_sharings, DCSService.Metas, sharingAvroFilePath));
            }
            if (_screenshotSettings.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_screenshotSettings, DCSService.Metas, screenshotSettingAvroFilePath));
            }
            if (_videoSettings.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_videoSettings, DCSService.Metas, videoSettingAvroFilePath));
            }

            // With nothing cached, an already completed task is returned so callers can await the
            // result without a special case.
            if (tasks.Count > 0)
            {
                return Task.WhenAll(tasks);
            }
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// A screenshot event carries only a timestamp and the game name; a null name is stored as
        /// an empty string. The list is not written here, so the entry waits for the next
        /// serialization.
        /// </summary>
        public void CaptureScreenshot(string gameName)
        {
            var captureScreenshot = new CaptureScreenshot()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                GameName = gameName ?? string.Empty
            };
            _captureScreenshots.Add(captureScreenshot);
        }

        /// <summary>
        /// Both times are passed through DCSFormater.FormatDate as given; nothing checks that the
        /// end comes after the start. Like CaptureScreenshot, this only appends.
        /// </summary>
        public void CaptureVideo(string gameName, DateTime startTimeUTC, DateTime endTimeUTC)
        {
            var captureVideo = new CaptureVideo()
            {
                StartTime = DCSFormater.FormatDate(startTimeUTC),
                EndTime = DCSFormater.FormatDate(endTimeUTC),
                GameName = gameName ?? string.Empty
            };
            _captureVideos.Add(captureVideo);
        }

        /// <summary>
        /// Unlike the other recorders, gameName is stored as given, including null. After
        /// appending, the method awaits the base class's TrySerializeAvroDataToFileAync so the new
        /// entry can be persisted.
        /// </summary>
        public async void Sharing(SharingContentTypes contentType, SharingSocialNetworks socialNetwork, string gameName)
        {
            var sharing = new Sharing()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                ContentType = contentType,
                SocialNetwork = socialNetwork,
                GameName = gameName
            };
            _sharings.Add(sharing);
            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// The Init and Changed variants differ only in ActionType. The shortcut goes through the
        /// base class's GetHotkeyString, and a null result or null directory becomes an empty
        /// string.
        /// </summary>
        public async void InitScreenshotSetting(bool isEnabled, string shortcut, string saveDirectory, ScreenshotFileTypes fileType)
        {
            var screenshotSetting = new ScreenshotSetting()
                                  {
                                      EnableScreenshot = isEnabled,
                                      Shortcut = GetHotkeyString(shortcut) ?? string.Empty,
                                      SaveDirectory = saveDirectory ?? string.Empty,
                                      FileType = fileType,
                                      ActionType = ScreenshotSettingActionTypes.Init,
                                      Timestamp = DCSFormater.GetUtcNow()
                                  };
            _screenshotSettings.Add(screenshotSetting);
            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Same fields as InitScreenshotSetting, tagged Changed, so later readers can tell a user
        /// edit from startup state.
        /// </summary>
        public async void ChangeScreenshotSetting(bool isEnabled, string shortcut, string saveDirectory, ScreenshotFileTypes fileType)
        {
            var screenshotSetting = new ScreenshotSetting()
                                  {
                                      EnableScreenshot = isEnabled,
                                      Shortcut = GetHotkeyString(shortcut) ?? string.Empty,
                                      SaveDirectory = saveDirectory ?? string.Empty,
                                      FileType = fileType,
                                      ActionType = ScreenshotSettingActionTypes.Changed,
                                      Timestamp = DCSFormater.GetUtcNow()
                                  };
            _screenshotSettings.Add(screenshotSetting);
            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// AspectRatio and Quality are stored as given, possibly null, while the shortcut,
        /// directory and audio device fall back to empty strings. The Init and Changed video
        /// methods differ only in ActionType.
        /// </summary>
        public async void InitVideoSetting(bool isEnabled, string shortcut, string saveDirectory, string aspectRatio, string quality, string audioDevice)
        {
            var videoSetting = new VideoSetting()
                             {
                                 EnableVideoCapture = isEnabled,
                                 Shortcut = GetHotkeyString(shortcut) ?? string.Empty,
                                 SaveDirectory = saveDirectory ?? string.Empty,
                                 AspectRatio = aspectRatio,
                                 Quality = quality,
                                 AudioDevice = audioDevice ?? string.Empty,
                                 ActionType = VideoSettingActionTypes.Init,
                                 Timestamp = DCSFormater.GetUtcNow()
                             };
            _videoSettings.Add(videoSetting);
            await TrySerializeAvroDataToFileAync();
        }

        /// <summary>
        /// Changed counterpart of InitVideoSetting; the entry is appended to the same
        /// _videoSettings list and written to the same file.
        /// </summary>
        public async void ChangeVideoSetting(bool isEnabled, string shortcut, string saveDirectory, string aspectRatio, string quality, string audioDevice)
        {
            var videoSetting = new VideoSetting()
                             {
                                 EnableVideoCapture = isEnabled,
                                 Shortcut = GetHotkeyString(shortcut) ?? string.Empty,
                                 SaveDirectory = saveDirectory ?? string.Empty,
                                 AspectRatio = aspectRatio,
                                 Quality = quality,
                                 AudioDevice = audioDevice ?? string.Empty,
                                 ActionType = VideoSettingActionTypes.Changed,
                                 Timestamp = DCSFormater.GetUtcNow()
                             };
            _videoSettings.Add(videoSetting);
            await TrySerializeAvroDataToFileAync();
        }

        #endregion

        #endregion

    }
}
