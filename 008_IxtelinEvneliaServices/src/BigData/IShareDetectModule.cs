/*
 * Extends IDetectModule with calls for screenshot and video captures, sharing, and initial and
 * changed screenshot and video settings.
 */
using System;
using Ixtelin.Evnelia.Common.Avro;
using Ixtelin.Evnelia.Model.BigData;

namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IShareDetectModule : IDetectModule
    {
        void CaptureScreenshot(string gameName);
        /// <summary>
        /// A video capture carries start and end times in UTC, while a screenshot carries only the
        /// game name.
        /// </summary>
        void CaptureVideo(string gameName, DateTime startTimeUTC, DateTime endTimeUTC);
        void Sharing(SharingContentTypes contentType, SharingSocialNetworks socialNetwork, string gameName);

        void InitScreenshotSetting(bool isEnabled, string shortcut, string saveDirectory, ScreenshotFileTypes fileType);
        void ChangeScreenshotSetting(bool isEnabled, string shortcut, string saveDirectory, ScreenshotFileTypes fileType);

        /// <summary>
        /// Video settings add an aspect ratio, a quality and an audio device name. They also use
        /// the enabled flag, shortcut and save directory that screenshot settings use.
        /// </summary>
        void InitVideoSetting(bool isEnabled, string shortcut, string saveDirectory, VideoSettingAspectRatios aspectRatio, VideoSettingQualities quality, string audioDevice);
        void ChangeVideoSetting(bool isEnabled, string shortcut, string saveDirectory, VideoSettingAspectRatios aspectRatio, VideoSettingQualities quality, string audioDevice);
    }
}
