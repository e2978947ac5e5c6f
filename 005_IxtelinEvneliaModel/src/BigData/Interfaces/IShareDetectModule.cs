/*
 * Declares capture and sharing notifications plus screenshot and video setting snapshots; each
 * setting has an Init and a Change variant with identical parameters.
 */
using System;


namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
    public interface IShareDetectModule : IDetectModule
    {
        void CaptureScreenshot(string gameName);
        void CaptureVideo(string gameName, DateTime startTimeUTC, DateTime endTimeUTC);
        void Sharing(SharingContentTypes contentType, SharingSocialNetworks socialNetwork, string gameName);
        void InitScreenshotSetting(bool isEnabled, string shortcut, string saveDirectory, ScreenshotFileTypes fileType);
        void ChangeScreenshotSetting(bool isEnabled, string shortcut, string saveDirectory, ScreenshotFileTypes fileType);
        /// <summary>
        /// Aspect ratio, quality and audio device are free-form strings, unlike the enum-typed
        /// screenshot file type.
        /// </summary>
        void InitVideoSetting(bool isEnabled, string shortcut, string saveDirectory, string aspectRatio, string quality, string audioDevice);
        void ChangeVideoSetting(bool isEnabled, string shortcut, string saveDirectory, string aspectRatio, string quality, string audioDevice);
    } 
}
