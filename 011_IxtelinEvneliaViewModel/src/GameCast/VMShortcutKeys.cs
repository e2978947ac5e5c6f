/*
 * Holds one editable hotkey string for each of fourteen HotkeyType actions. Each user edit goes to
 * FPSService.Instance.SetHotkey, and each row reports success or failure through a paired ErrorKey
 * property and Set…Result flag. ViewLoaded copies FPSConfigManager.AllConfig.ShortcutKeyConfig
 * into all fourteen properties through SetConfig, then subscribes to ShortcutKeyConfigChanged so
 * later configs are copied the same way; ViewUnloaded removes that subscription. SetConfig raises
 * the shared _isSetting flag, so the setters skip registration and only mark their row successful.
 * A user edit with _isSetting false resets every flag, tries the registration, and on rejection
 * records the rejected key and puts back the previous key. The Restore command clears all flags
 * and asks the service to restore its hotkey configuration, logging any exception instead of
 * letting it escape.
 */
using System;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM.Command;
using System.Windows;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    /// <summary>
    /// Every hotkey row follows the same pattern: a key string, an ErrorKey string that holds the
    /// last key the service rejected for that row, and a boolean result flag. RaisePropertyChanged,
    /// which every setter calls, is not defined in this class.
    /// </summary>
    public class VMShortcutKeys : SlideBaseViewModel
    {
        private const string FPSEmptyKey = "0,0,0,0";
        /// <summary>
        /// True only while SetConfig runs. Every hotkey setter checks it to decide between
        /// registering the new key with FPSService and just accepting it, so values loaded from the
        /// config are never sent back to the service.
        /// </summary>
        private bool _isSetting;

        #region OverLay

        /// <summary>
        /// Each *PropertyName constant is the string passed to RaisePropertyChanged for its
        /// property. Renaming a property without changing its constant would make notifications
        /// name a property that no longer exists.
        /// </summary>
        public const string ShowOverlayPropertyName = "ShowOverlay";

        private string _showOverlay;

        /// <summary>
        /// This setter is the template for all fourteen hotkey properties. It stores the new key,
        /// notifies, and then, for a user edit, registers it under HotkeyType.ShowHideOverlay and
        /// rolls back on rejection.
        /// </summary>
        public string ShowOverlay
        {
            get
            {
                return _showOverlay;
            }
            set
            {
                // String equality compares by value, and null equals null. A repeated value
                // therefore returns here without registering or touching any result flag, even
                // during SetConfig.
                if (_showOverlay == value)
                {
                    return;
                }

                // Kept so a rejected key can be undone. It may be null on the first assignment,
                // and rollback then restores null.
                var oldValue = _showOverlay;

                _showOverlay = value;
                // Notifying before registration lets the bound control show the typed key at once.
                // If the service rejects it, the second notification further down moves the
                // control back.
                RaisePropertyChanged(ShowOverlayPropertyName);

                if (!_isSetting)
                {
                    // Every row's flag goes back to true before this attempt. After any edit, at
                    // most one row, the one just edited, can show failure, and a failure left over
                    // from another row is cleared.
                    SetAllResult(true);

                    // SetHotkey returns false when the key is not accepted. _showOverlay already
                    // equals value at this point, so passing either gives the same argument.
                    if (!FPSService.Instance.SetHotkey(_showOverlay, HotkeyType.ShowHideOverlay, true, false, true))
                    {
                        // The rejected key is stored before the flag turns false, so anything
                        // reacting to the flag change already finds the matching ErrorKey text.
                        ShowOverlayErrorKey = _showOverlay;
                        SetOverlayResult = false;

                        // This writes the field directly instead of going through the property, so
                        // the setter logic does not run a second time and does not call SetHotkey
                        // for the old key. For example, if "old" is current and "new" is rejected,
                        // ShowOverlayErrorKey becomes "new", SetOverlayResult becomes false, and
                        // ShowOverlay reads "old" again.
                        _showOverlay = oldValue;
                        RaisePropertyChanged(ShowOverlayPropertyName);
                        return;
                    }

                    // Reached only when SetHotkey returned true. The flag is already true from
                    // SetAllResult, so this assignment raises no notification unless something
                    // changed it in between.
                    SetOverlayResult = true;
                }
                else
                    SetOverlayResult = true;
            }
        }

        public const string ShowOverlayErrorKeyPropertyName = "ShowOverlayErrorKey";

        private string _showOverlayErrorKey;

        /// <summary>
        /// In this class it is written only on the ShowOverlay failure path and never cleared on a
        /// later success. It holds the most recent rejected key, and only SetOverlayResult being
        /// false shows that it is current.
        /// </summary>
        public string ShowOverlayErrorKey
        {
            get
            {
                return _showOverlayErrorKey;
            }
            set
            {
                if (_showOverlayErrorKey == value)
                {
                    return;
                }

                _showOverlayErrorKey = value;
                RaisePropertyChanged(ShowOverlayErrorKeyPropertyName);
            }
        }

        public const string SetOverlayResultPropertyName = "SetOverlayResult";

        /// <summary>
        /// This is the only result flag that starts true; the other thirteen start false. Until
        /// SetConfig or SetAllResult runs, only the overlay row reads as successful.
        /// </summary>
        private bool _setOverlayResult = true;

        /// <summary>
        /// The setter raises a notification only when the value actually flips, so
        /// SetAllResult(true) on flags that are already true sends no notifications.
        /// </summary>
        public bool SetOverlayResult
        {
            get
            {
                return _setOverlayResult;
            }
            set
            {
                if (_setOverlayResult == value)
                {
                    return;
                }

                _setOverlayResult = value;
                RaisePropertyChanged(SetOverlayResultPropertyName);
            }
        }
        #endregion

        #region ClickableOverlay

        public const string ClickableOverlayPropertyName = "ClickableOverlay";

        private string _clickableOverlay;

        /// <summary>
        /// Same flow as ShowOverlay, registered under HotkeyType.ClickableOverlayHotkey. With "A"
        /// current and "B" rejected, ClickableOverlayErrorKey becomes "B",
        /// SetClickableOverlayResult becomes false, and ClickableOverlay is restored to "A" with a
        /// fresh notification.
        /// </summary>
        public string ClickableOverlay
        {
            get
            {
                return _clickableOverlay;
            }
            set
            {
                if (_clickableOverlay == value)
                {
                    return;
                }

                var oldValue = _clickableOverlay;

                _clickableOverlay = value;
                RaisePropertyChanged(ClickableOverlayPropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    // value is passed here, the same string just stored in _clickableOverlay.
                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.ClickableOverlayHotkey, true, false, true))
                    {
                        ClickableOverlayErrorKey = value;
                        SetClickableOverlayResult = false;

                        // A direct field write so the rollback does not trigger another
                        // registration attempt.
                        _clickableOverlay = oldValue;
                        RaisePropertyChanged(ClickableOverlayPropertyName);
                        return;
                    }

                    SetClickableOverlayResult = true;
                }
                else
                    SetClickableOverlayResult = true;
            }
        }

        public const string ClickableOverlayErrorKeyPropertyName = "ClickableOverlayErrorKey";

        private string _clickableOverlayErrorKey;

        /// <summary>
        /// Set only when the service rejects a ClickableOverlay edit. It keeps that key after later
        /// successful edits.
        /// </summary>
        public string ClickableOverlayErrorKey
        {
            get
            {
                return _clickableOverlayErrorKey;
            }
            set
            {
                if (_clickableOverlayErrorKey == value)
                {
                    return;
                }

                _clickableOverlayErrorKey = value;
                RaisePropertyChanged(ClickableOverlayErrorKeyPropertyName);
            }
        }

        public const string SetClickableOverlayResultPropertyName = "SetClickableOverlayResult";

        /// <summary>
        /// Defaults to false, so the row reads as failed until SetConfig assigns a key different
        /// from the current one, or until SetAllResult runs.
        /// </summary>
        private bool _setClickableOverlayResult;

        public bool SetClickableOverlayResult
        {
            get
            {
                return _setClickableOverlayResult;
            }
            set
            {
                if (_setClickableOverlayResult == value)
                {
                    return;
                }

                _setClickableOverlayResult = value;
                RaisePropertyChanged(SetClickableOverlayResultPropertyName);
            }
        }
        #endregion

        #region ScreenShot

        public const string ScreenShotPropertyName = "ScreenShot";

        private string _screenshot;

        /// <summary>
        /// Registers edits under HotkeyType.TakeScreenshotHotkey. Clearing the key to null from a
        /// non-null value still reaches SetHotkey with null, and that call's result decides whether
        /// the row fails and reverts.
        /// </summary>
        public string ScreenShot
        {
            get
            {
                return _screenshot;
            }
            set
            {
                if (_screenshot == value)
                {
                    return;
                }

                var oldValue = _screenshot;

                _screenshot = value;
                RaisePropertyChanged(ScreenShotPropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    // On false, the three steps below run in a fixed order: record the rejected
                    // key, mark the row failed, restore the previous key.
                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.TakeScreenshotHotkey, true, false, true))
                    {
                        ScreenShotErrorKey = value;
                        SetScreenShotResult = false;

                        // The screenshot field is restored directly, bypassing the setter, then
                        // the property change is raised so the bound control matches the field
                        // again.
                        _screenshot = oldValue;
                        RaisePropertyChanged(ScreenShotPropertyName);
                        return;
                    }

                    SetScreenShotResult = true;
                }
                else
                    SetScreenShotResult = true;
            }
        }

        public const string ScreenShotErrorKeyPropertyName = "ScreenShotErrorKey";

        private string _screenshotErrorKey;

        /// <summary>
        /// Receives the screenshot key that SetHotkey refused. It is never reset here, even when
        /// the row later succeeds.
        /// </summary>
        public string ScreenShotErrorKey
        {
            get
            {
                return _screenshotErrorKey;
            }
            set
            {
                if (_screenshotErrorKey == value)
                {
                    return;
                }

                _screenshotErrorKey = value;
                RaisePropertyChanged(ScreenShotErrorKeyPropertyName);
            }
        }

        public const string SetScreenShotResultPropertyName = "SetScreenShotResult";

        private bool _setScreenshotResult;

        /// <summary>
        /// True after a successful edit or a config load, false only right after a rejected
        /// screenshot key.
        /// </summary>
        public bool SetScreenShotResult
        {
            get
            {
                return _setScreenshotResult;
            }
            set
            {
                if (_setScreenshotResult == value)
                {
                    return;
                }

                _setScreenshotResult = value;

                RaisePropertyChanged(SetScreenShotResultPropertyName);
            }
        }
        #endregion

        #region VideoCapture

        public const string VideoCapturePropertyName = "VideoCapture";

        private string _videoCapture;

        /// <summary>
        /// Registers edits under HotkeyType.StartStopRecordVideo. SetConfig fills it from
        /// config.VideoCaptureHotKey without registering.
        /// </summary>
        public string VideoCapture
        {
            get
            {
                return _videoCapture;
            }
            set
            {
                if (_videoCapture == value)
                {
                    return;
                }

                var oldValue = _videoCapture;

                _videoCapture = value;
                RaisePropertyChanged(VideoCapturePropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    // A false result leaves the service's video hotkey as it was from this class's
                    // point of view. The property is rolled back so the view does not show a key
                    // that was not accepted.
                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.StartStopRecordVideo, true, false, true))
                    {
                        VideoCaptureErrorKey = value;
                        SetVideoCaptureResult = false;

                        _videoCapture = oldValue;
                        RaisePropertyChanged(VideoCapturePropertyName);
                        return;
                    }

                    SetVideoCaptureResult = true;
                }
                else
                    SetVideoCaptureResult = true;
            }
        }

        public const string VideoCaptureErrorKeyPropertyName = "VideoCaptureErrorKey";

        private string _videoCaptureErrorKey;

        /// <summary>
        /// Holds the last video capture key that SetHotkey refused.
        /// </summary>
        public string VideoCaptureErrorKey
        {
            get
            {
                return _videoCaptureErrorKey;
            }
            set
            {
                if (_videoCaptureErrorKey == value)
                {
                    return;
                }

                _videoCaptureErrorKey = value;
                RaisePropertyChanged(VideoCaptureErrorKeyPropertyName);
            }
        }

        public const string SetVideoCaptureResultPropertyName = "SetVideoCaptureResult";

        private bool _setVideoCaptureResult;

        /// <summary>
        /// Cleared to true by SetAllResult on every edit of any row, so a video failure disappears
        /// as soon as another row is edited.
        /// </summary>
        public bool SetVideoCaptureResult
        {
            get
            {
                return _setVideoCaptureResult;
            }
            set
            {
                if (_setVideoCaptureResult == value)
                {
                    return;
                }

                _setVideoCaptureResult = value;
                RaisePropertyChanged(SetVideoCaptureResultPropertyName);
            }
        }
        #endregion

        #region SystemAudio

        public const string SystemAudioPropertyName = "SystemAudio";

        private string _systemAudio;

        /// <summary>
        /// Registers edits under HotkeyType.MuteSystemAudioHotkey. Loaded from
        /// config.MuteSystemAudioHotkey in SetConfig.
        /// </summary>
        public string SystemAudio
        {
            get
            {
                return _systemAudio;
            }
            set
            {
                if (_systemAudio == value)
                {
                    return;
                }

                var oldValue = _systemAudio;

                _systemAudio = value;
                RaisePropertyChanged(SystemAudioPropertyName);

                // With _isSetting true, the else branch only marks this row successful. A key
                // coming from the config is treated as already valid.
                if (!_isSetting)
                {
                    SetAllResult(true);

                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.MuteSystemAudioHotkey, true, false, true))
                    {
                        SystemAudioErrorKey = value;
                        SetSystemAudioResult = false;

                        _systemAudio = oldValue;
                        RaisePropertyChanged(SystemAudioPropertyName);
                        return;
                    }

                    SetSystemAudioResult = true;
                }
                else
                    SetSystemAudioResult = true;
            }
        }

        public const string SystemAudioErrorKeyPropertyName = "SystemAudioErrorKey";

        private string _systemAudioErrorKey;

        /// <summary>
        /// Last system audio key the service rejected. It is kept until another rejection replaces
        /// it.
        /// </summary>
        public string SystemAudioErrorKey
        {
            get
            {
                return _systemAudioErrorKey;
            }
            set
            {
                if (_systemAudioErrorKey == value)
                {
                    return;
                }

                _systemAudioErrorKey = value;
                RaisePropertyChanged(SystemAudioErrorKeyPropertyName);
            }
        }

        public const string SetSystemAudioResultPropertyName = "SetSystemAudioResult";

        private bool _setSystemAudioResult;

        /// <summary>
        /// Starts false by default, like every result flag except SetOverlayResult.
        /// </summary>
        public bool SetSystemAudioResult
        {
            get
            {
                return _setSystemAudioResult;
            }
            set
            {
                if (_setSystemAudioResult == value)
                {
                    return;
                }

                _setSystemAudioResult = value;
                RaisePropertyChanged(SetSystemAudioResultPropertyName);
            }
        }
        #endregion

        #region DisplayFPS

        public const string DisplayFPSPropertyName = "DisplayFPS";

        private string _displayFPS;

        /// <summary>
        /// Registers edits under HotkeyType.ShowHideFPSHotkey. SetConfig fills it from
        /// config.ShowHideFpsHotkey.
        /// </summary>
        public string DisplayFPS
        {
            get
            {
                return _displayFPS;
            }
            set
            {
                if (_displayFPS == value)
                {
                    return;
                }

                var oldValue = _displayFPS;

                _displayFPS = value;
                RaisePropertyChanged(DisplayFPSPropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.ShowHideFPSHotkey, true, false, true))
                    {
                        DisplayFPSErrorKey = value;
                        SetDisplayFPSResult = false;

                        // The previous FPS key is put back without going through the setter, so
                        // SetDisplayFPSResult stays false and DisplayFPSErrorKey keeps the
                        // rejected key.
                        _displayFPS = oldValue;
                        RaisePropertyChanged(DisplayFPSPropertyName);
                        return;
                    }

                    SetDisplayFPSResult = true;
                }
                else
                    SetDisplayFPSResult = true;
            }
        }

        public const string DisplayFPSErrorKeyPropertyName = "DisplayFPSErrorKey";

        private string _displayFPSErrorKey;

        /// <summary>
        /// Last FPS display key refused by SetHotkey.
        /// </summary>
        public string DisplayFPSErrorKey
        {
            get
            {
                return _displayFPSErrorKey;
            }
            set
            {
                if (_displayFPSErrorKey == value)
                {
                    return;
                }

                _displayFPSErrorKey = value;
                RaisePropertyChanged(DisplayFPSErrorKeyPropertyName);
            }
        }

        public const string SetDisplayFPSResultPropertyName = "SetDisplayFPSResult";

        private bool _setDisplayFPSResult;

        /// <summary>
        /// False only between a rejected FPS key edit and the next call to SetAllResult(true).
        /// </summary>
        public bool SetDisplayFPSResult
        {
            get
            {
                return _setDisplayFPSResult;
            }
            set
            {
                if (_setDisplayFPSResult == value)
                {
                    return;
                }

                _setDisplayFPSResult = value;
                RaisePropertyChanged(SetDisplayFPSResultPropertyName);
            }
        }
        #endregion

        #region Stream

        public const string StreamKeyPropertyName = "StreamKey";

        private string _streamKey;

        /// <summary>
        /// Edits are registered under HotkeyType.ShowHideStreamHotkey, while SetConfig fills this
        /// property from config.StartStopStreamHotkey. The result flag for this row is
        /// SetStreamResult.
        /// </summary>
        public string StreamKey
        {
            get
            {
                return _streamKey;
            }
            set
            {
                if (_streamKey == value)
                {
                    return;
                }

                var oldValue = _streamKey;

                _streamKey = value;
                RaisePropertyChanged(StreamKeyPropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    // Same three-step handling of a false result as the other rows, for the stream
                    // key.
                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.ShowHideStreamHotkey, true, false, true))
                    {
                        StreamKeyErrorKey = value;
                        SetStreamResult = false;

                        _streamKey = oldValue;
                        RaisePropertyChanged(StreamKeyPropertyName);
                        return;
                    }

                    SetStreamResult = true;
                }
                else
                    SetStreamResult = true;
            }
        }

        public const string StreamKeyErrorKeyPropertyName = "StreamKeyErrorKey";

        private string _streamKeyErrorKey;

        /// <summary>
        /// Last stream key refused by the service.
        /// </summary>
        public string StreamKeyErrorKey
        {
            get
            {
                return _streamKeyErrorKey;
            }
            set
            {
                if (_streamKeyErrorKey == value)
                {
                    return;
                }

                _streamKeyErrorKey = value;
                RaisePropertyChanged(StreamKeyErrorKeyPropertyName);
            }
        }

        public const string SetStreamResultPropertyName = "SetStreamResult";

        private bool _setStreamResult;

        /// <summary>
        /// Tracks only the StreamKey row. SetAllResult and SetConfig both include it.
        /// </summary>
        public bool SetStreamResult
        {
            get
            {
                return _setStreamResult;
            }
            set
            {
                if (_setStreamResult == value)
                {
                    return;
                }

                _setStreamResult = value;
                RaisePropertyChanged(SetStreamResultPropertyName);
            }
        }
        #endregion

        #region Webcam

        public const string WebcamKeyPropertyName = "WebcamKey";

        private string _webcamKey;

        /// <summary>
        /// Registers edits under HotkeyType.ShowHideWebCamHotkey. SetConfig fills it from
        /// config.ShowHideWebcamHotkey.
        /// </summary>
        public string WebcamKey
        {
            get
            {
                return _webcamKey;
            }
            set
            {
                if (_webcamKey == value)
                {
                    return;
                }

                var oldValue = _webcamKey;

                _webcamKey = value;
                RaisePropertyChanged(WebcamKeyPropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.ShowHideWebCamHotkey, true, false, true))
                    {
                        WebcamKeyErrorKey = value;
                        SetWebcamResult = false;

                        // A direct field write, so restoring the old webcam key does not call
                        // SetHotkey again.
                        _webcamKey = oldValue;
                        RaisePropertyChanged(WebcamKeyPropertyName);
                        return;
                    }

                    SetWebcamResult = true;
                }
                else
                    SetWebcamResult = true;
            }
        }

        public const string WebcamKeyErrorKeyPropertyName = "WebcamKeyErrorKey";

        private string _webcamKeyErrorKey;

        /// <summary>
        /// Last webcam key that SetHotkey refused.
        /// </summary>
        public string WebcamKeyErrorKey
        {
            get
            {
                return _webcamKeyErrorKey;
            }
            set
            {
                if (_webcamKeyErrorKey == value)
                {
                    return;
                }

                _webcamKeyErrorKey = value;
                RaisePropertyChanged(WebcamKeyErrorKeyPropertyName);
            }
        }

        public const string SetWebcamResultPropertyName = "SetWebcamResult";

        private bool _setWebcamResult;

        /// <summary>
        /// Reflects only the most recent webcam edit or config load.
        /// </summary>
        public bool SetWebcamResult
        {
            get
            {
                return _setWebcamResult;
            }
            set
            {
                if (_setWebcamResult == value)
                {
                    return;
                }

                _setWebcamResult = value;
                RaisePropertyChanged(SetWebcamResultPropertyName);
            }
        }
        #endregion

        #region Brb

        public const string BrbKeyPropertyName = "BrbKey";

        private string _brbKey;

        /// <summary>
        /// Registers edits under HotkeyType.ShowHideBRBHotkey. It is the last property SetConfig
        /// assigns, just before _isSetting is cleared.
        /// </summary>
        public string BrbKey
        {
            get
            {
                return _brbKey;
            }
            set
            {
                if (_brbKey == value)
                {
                    return;
                }

                var oldValue = _brbKey;

                _brbKey = value;
                RaisePropertyChanged(BrbKeyPropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    // A rejected key is reported through BrbKeyErrorKey and SetBrbResult, and
                    // BrbKey reverts.
                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.ShowHideBRBHotkey, true, false, true))
                    {
                        BrbKeyErrorKey = value;
                        SetBrbResult = false;

                        _brbKey = oldValue;
                        RaisePropertyChanged(BrbKeyPropertyName);
                        return;
                    }

                    SetBrbResult = true;
                }
                else
                    SetBrbResult = true;
            }
        }

        public const string BrbKeyErrorKeyPropertyName = "BrbKeyErrorKey";

        private string _brbKeyErrorKey;

        /// <summary>
        /// Last BRB key the service refused.
        /// </summary>
        public string BrbKeyErrorKey
        {
            get
            {
                return _brbKeyErrorKey;
            }
            set
            {
                if (_brbKeyErrorKey == value)
                {
                    return;
                }

                _brbKeyErrorKey = value;
                RaisePropertyChanged(BrbKeyErrorKeyPropertyName);
            }
        }

        public const string SetBrbResultPropertyName = "SetBrbResult";

        private bool _setBrbResult;

        /// <summary>
        /// True after a successful BRB edit or config load, false right after a rejection.
        /// </summary>
        public bool SetBrbResult
        {
            get
            {
                return _setBrbResult;
            }
            set
            {
                if (_setBrbResult == value)
                {
                    return;
                }

                _setBrbResult = value;
                RaisePropertyChanged(SetBrbResultPropertyName);
            }
        }
        #endregion

        #region Annotate

        public const string AnnotateKeyPropertyName = "AnnotateKey";

        private string _annotateKey;

        /// <summary>
        /// Registers edits under HotkeyType.ShowHideAnnotation. It is the first property SetConfig
        /// assigns. No registration happens during that load, so the assignment order there affects
        /// only the order of change notifications.
        /// </summary>
        public string AnnotateKey
        {
            get
            {
                return _annotateKey;
            }
            set
            {
                if (_annotateKey == value)
                {
                    return;
                }

                var oldValue = _annotateKey;

                _annotateKey = value;
                RaisePropertyChanged(AnnotateKeyPropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    // On false, AnnotateKeyErrorKey and SetAnnotateResult report the failure and
                    // AnnotateKey reverts to the key held before the edit.
                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.ShowHideAnnotation, true, false, true))
                    {
                        AnnotateKeyErrorKey = value;
                        SetAnnotateResult = false;

                        _annotateKey = oldValue;
                        RaisePropertyChanged(AnnotateKeyPropertyName);
                        return;
                    }

                    SetAnnotateResult = true;
                }
                else
                    SetAnnotateResult = true;
            }
        }

        public const string AnnotateKeyErrorKeyPropertyName = "AnnotateKeyErrorKey";

        private string _annotateKeyErrorKey;

        /// <summary>
        /// Last annotation key that SetHotkey refused.
        /// </summary>
        public string AnnotateKeyErrorKey
        {
            get
            {
                return _annotateKeyErrorKey;
            }
            set
            {
                if (_annotateKeyErrorKey == value)
                {
                    return;
                }

                _annotateKeyErrorKey = value;
                RaisePropertyChanged(AnnotateKeyErrorKeyPropertyName);
            }
        }

        public const string SetAnnotateResultPropertyName = "SetAnnotateResult";

        private bool _setAnnotateResult;

        /// <summary>
        /// Set back to true by SetAllResult whenever any row is edited or Restore runs.
        /// </summary>
        public bool SetAnnotateResult
        {
            get
            {
                return _setAnnotateResult;
            }
            set
            {
                if (_setAnnotateResult == value)
                {
                    return;
                }

                _setAnnotateResult = value;
                RaisePropertyChanged(SetAnnotateResultPropertyName);
            }
        }
        #endregion

        #region Ppt

        public const string PptKeyPropertyName = "PptKey";

        private string _pptKey;

        /// <summary>
        /// Registers edits under HotkeyType.PushToTalkHotkey. Loaded from config.PushToTalkHotkey.
        /// </summary>
        public string PptKey
        {
            get
            {
                return _pptKey;
            }
            set
            {
                if (_pptKey == value)
                {
                    return;
                }

                var oldValue = _pptKey;

                _pptKey = value;
                RaisePropertyChanged(PptKeyPropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.PushToTalkHotkey, true, false, true))
                    {
                        PptKeyErrorKey = value;
                        SetPptResult = false;

                        // The previous push-to-talk key is restored directly, then announced so
                        // the control matches it.
                        _pptKey = oldValue;
                        RaisePropertyChanged(PptKeyPropertyName);
                        return;
                    }

                    SetPptResult = true;
                }
                else
                    SetPptResult = true;
            }
        }

        public const string PptKeyErrorKeyPropertyName = "PptKeyErrorKey";

        private string _pptKeyErrorKey;

        /// <summary>
        /// Last push-to-talk key the service refused.
        /// </summary>
        public string PptKeyErrorKey
        {
            get
            {
                return _pptKeyErrorKey;
            }
            set
            {
                if (_pptKeyErrorKey == value)
                {
                    return;
                }

                _pptKeyErrorKey = value;
                RaisePropertyChanged(PptKeyErrorKeyPropertyName);
            }
        }

        public const string SetPptResultPropertyName = "SetPptResult";

        private bool _setPptResult;

        /// <summary>
        /// Reports the push-to-talk row only.
        /// </summary>
        public bool SetPptResult
        {
            get
            {
                return _setPptResult;
            }
            set
            {
                if (_setPptResult == value)
                {
                    return;
                }

                _setPptResult = value;
                RaisePropertyChanged(SetPptResultPropertyName);
            }
        }
        #endregion

        #region Microphone

        public const string MicrophonePropertyName = "Microphone";

        private string _microphone;

        /// <summary>
        /// Registers edits under HotkeyType.MuteMicHotkey. Its result flag is SetMicResult, and
        /// SetConfig fills it from config.MuteMicHotkey.
        /// </summary>
        public string Microphone
        {
            get
            {
                return _microphone;
            }
            set
            {
                if (_microphone == value)
                {
                    return;
                }

                var oldValue = _microphone;

                _microphone = value;
                RaisePropertyChanged(MicrophonePropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    // A false result sends the rejected key to MicrophoneErrorKey and turns
                    // SetMicResult false before the rollback.
                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.MuteMicHotkey, true, false, true))
                    {
                        MicrophoneErrorKey = value;
                        SetMicResult = false;

                        _microphone = oldValue;
                        RaisePropertyChanged(MicrophonePropertyName);
                        return;
                    }

                    SetMicResult = true;
                }
                else
                    SetMicResult = true;
            }
        }

        public const string MicrophoneErrorKeyPropertyName = "MicrophoneErrorKey";

        private string _microphoneErrorKey;

        /// <summary>
        /// Last microphone key that SetHotkey refused.
        /// </summary>
        public string MicrophoneErrorKey
        {
            get
            {
                return _microphoneErrorKey;
            }
            set
            {
                if (_microphoneErrorKey == value)
                {
                    return;
                }

                _microphoneErrorKey = value;
                RaisePropertyChanged(MicrophoneErrorKeyPropertyName);
            }
        }

        public const string SetMicResultPropertyName = "SetMicResult";

        private bool _setMicResult;

        /// <summary>
        /// Paired with the Microphone property despite the shorter name.
        /// </summary>
        public bool SetMicResult
        {
            get
            {
                return _setMicResult;
            }
            set
            {
                if (_setMicResult == value)
                {
                    return;
                }

                _setMicResult = value;
                RaisePropertyChanged(SetMicResultPropertyName);
            }
        }
        #endregion

        #region TwitchChat

        public const string TwitchChatPropertyName = "TwitchChat";

        private string _twitchChat;

        /// <summary>
        /// Registers edits under HotkeyType.ShowHideTwitchChatHotkey. Its result flag is
        /// SetChatResult.
        /// </summary>
        public string TwitchChat
        {
            get
            {
                return _twitchChat;
            }
            set
            {
                if (_twitchChat == value)
                {
                    return;
                }

                var oldValue = _twitchChat;

                _twitchChat = value;
                RaisePropertyChanged(TwitchChatPropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    // Rejection handling matches the other rows: record the key, set SetChatResult
                    // false, restore the previous TwitchChat value.
                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.ShowHideTwitchChatHotkey, true, false, true))
                    {
                        TwitchChatErrorKey = value;
                        SetChatResult = false;

                        _twitchChat = oldValue;
                        RaisePropertyChanged(TwitchChatPropertyName);
                        return;
                    }

                    SetChatResult = true;
                }
                else
                    SetChatResult = true;
            }
        }

        public const string TwitchChatErrorKeyPropertyName = "TwitchChatErrorKey";

        private string _twitchChatErrorKey;

        /// <summary>
        /// Last Twitch chat key the service refused.
        /// </summary>
        public string TwitchChatErrorKey
        {
            get
            {
                return _twitchChatErrorKey;
            }
            set
            {
                if (_twitchChatErrorKey == value)
                {
                    return;
                }

                _twitchChatErrorKey = value;
                RaisePropertyChanged(TwitchChatErrorKeyPropertyName);
            }
        }

        public const string SetChatResultPropertyName = "SetChatResult";

        private bool _setChatResult;

        /// <summary>
        /// Paired with the TwitchChat property.
        /// </summary>
        public bool SetChatResult
        {
            get
            {
                return _setChatResult;
            }
            set
            {
                if (_setChatResult == value)
                {
                    return;
                }

                _setChatResult = value;
                RaisePropertyChanged(SetChatResultPropertyName);
            }
        }
        #endregion

        #region TwitchAd

        public const string TwitchAdPropertyName = "TwitchAd";

        private string _twitchAd;

        /// <summary>
        /// Registers edits under HotkeyType.ShowHideTwitchCommercialHotkey. Loaded from
        /// config.ShowHideTwitchCommercialHotkey.
        /// </summary>
        public string TwitchAd
        {
            get
            {
                return _twitchAd;
            }
            set
            {
                if (_twitchAd == value)
                {
                    return;
                }

                var oldValue = _twitchAd;

                _twitchAd = value;
                RaisePropertyChanged(TwitchAdPropertyName);

                if (!_isSetting)
                {
                    SetAllResult(true);

                    // If the service refuses the key, TwitchAdErrorKey and SetTwitchAdResult
                    // report it and TwitchAd reverts.
                    if (!FPSService.Instance.SetHotkey(value, HotkeyType.ShowHideTwitchCommercialHotkey, true, false, true))
                    {
                        TwitchAdErrorKey = value;
                        SetTwitchAdResult = false;

                        _twitchAd = oldValue;
                        RaisePropertyChanged(TwitchAdPropertyName);
                        return;
                    }

                    SetTwitchAdResult = true;
                }
                else
                    SetTwitchAdResult = true;
            }
        }

        public const string TwitchAdErrorKeyPropertyName = "TwitchAdErrorKey";

        private string _twitchAdErrorKey;

        /// <summary>
        /// Last Twitch commercial key that SetHotkey refused.
        /// </summary>
        public string TwitchAdErrorKey
        {
            get
            {
                return _twitchAdErrorKey;
            }
            set
            {
                if (_twitchAdErrorKey == value)
                {
                    return;
                }

                _twitchAdErrorKey = value;
                RaisePropertyChanged(TwitchAdErrorKeyPropertyName);
            }
        }

        public const string SetTwitchAdResultPropertyName = "SetTwitchAdResult";

        private bool _setTwitchAdResult;

        /// <summary>
        /// Reports the Twitch commercial row only.
        /// </summary>
        public bool SetTwitchAdResult
        {
            get
            {
                return _setTwitchAdResult;
            }
            set
            {
                if (_setTwitchAdResult == value)
                {
                    return;
                }

                _setTwitchAdResult = value;
                RaisePropertyChanged(SetTwitchAdResultPropertyName);
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// Built once in the constructor, so every read of RestoreCommand returns the same
        /// instance.
        /// </summary>
        private RelayCommand _restoreCommand;
        public ICommand RestoreCommand
        {
            get
            {
                return _restoreCommand;
            }
        }
        #endregion

        /// <summary>
        /// Only creates the command. All hotkey properties stay null until ViewLoaded runs
        /// SetConfig.
        /// </summary>
        public VMShortcutKeys()
        {
            _restoreCommand = new RelayCommand(Restore, CanRestore);
        }
        #region Private Function

        /// <summary>
        /// Clears every failure marker, then asks the service to restore its hotkey configuration.
        /// Restore writes no hotkey property itself, so the displayed keys change only when
        /// SetConfig or a setter runs.
        /// </summary>
        private void Restore()
        {
            try
            {
                // Runs before the service call, so failure markers are cleared even if
                // RestoreHotkeyConfig throws.
                SetAllResult(true);
                FPSService.Instance.RestoreHotkeyConfig(true, true);
            }
            catch (Exception ex)
            {
                // The exception is logged with its full text and not rethrown, so invoking the
                // command never raises to the caller.
                UtilityHelper.PrintLog(string.Format("[VMShortcutKeys] [Restore] FPSService.Instance.RestoreHotkeyConfig failed.\r\n{0}", ex),
                                       null, true);
            }
        }

        /// <summary>
        /// Always true, so the restore command is always enabled.
        /// </summary>
        private bool CanRestore()
        {
            return true;
        }

        /// <summary>
        /// The view argument is not used. The current config is loaded before subscribing. Calling
        /// this twice without ViewUnloaded adds the handler twice, and each config change then runs
        /// SetConfig twice; the second run stops at the equality checks.
        /// </summary>
        public void ViewLoaded(FrameworkElement view)
        {
            SetConfig(FPSConfigManager.AllConfig.ShortcutKeyConfig);
            FPSConfigManager.ShortcutKeyConfigChanged += FPSConfigManager_ShortcutKeyConfigChanged;
        }

        /// <summary>
        /// Must be paired with ViewLoaded. Without it, the event source keeps a reference to this
        /// view model and keeps pushing configs into it.
        /// </summary>
        public void ViewUnloaded()
        {
            FPSConfigManager.ShortcutKeyConfigChanged -= FPSConfigManager_ShortcutKeyConfigChanged;
        }

        /// <summary>
        /// Passes the new ShortcutKeyConfig straight to SetConfig, so outside config changes update
        /// the view without re-registering keys.
        /// </summary>
        private void FPSConfigManager_ShortcutKeyConfigChanged(object sender, ShortcutKeyConfig e)
        {
            SetConfig(e);
        }

        /// <summary>
        /// Writes the same value to all fourteen result flags. Each flag raises a notification only
        /// if its value actually changes.
        /// </summary>
        private void SetAllResult(bool result)
        {
            SetAnnotateResult = result;
            SetClickableOverlayResult = result;
            SetDisplayFPSResult = result;
            SetMicResult = result;
            SetPptResult = result;
            SetScreenShotResult = result;
            SetOverlayResult = result;
            SetStreamResult = result;
            SetSystemAudioResult = result;
            SetTwitchAdResult = result;
            SetChatResult = result;
            SetVideoCaptureResult = result;
            SetWebcamResult = result;
            SetBrbResult = result;
        }

        /// <summary>
        /// Copies a ShortcutKeyConfig into all fourteen hotkey properties. config must be non-null,
        /// because the first property read would otherwise throw before _isSetting is reset.
        /// </summary>
        private void SetConfig(ShortcutKeyConfig config)
        {
            // Set before the first assignment, so none of the setters below call SetHotkey. Each
            // setter whose value changes marks its row successful instead.
            _isSetting = true;

            AnnotateKey = config.ShowHideAnnotationHotkey;
            ClickableOverlay = config.ClickableOverlayHotkey;
            DisplayFPS = config.ShowHideFpsHotkey;
            Microphone = config.MuteMicHotkey;
            PptKey = config.PushToTalkHotkey;
            ScreenShot = config.ScreenshotHotkey;
            ShowOverlay = config.ShowHideOverlayHotkey;
            StreamKey = config.StartStopStreamHotkey;
            SystemAudio = config.MuteSystemAudioHotkey;
            TwitchAd = config.ShowHideTwitchCommercialHotkey;
            TwitchChat = config.ShowHideTwitchChatHotkey;
            VideoCapture = config.VideoCaptureHotKey;
            WebcamKey = config.ShowHideWebcamHotkey;
            BrbKey = config.ShowHideBRBHotkey;

            // Cleared after the last assignment, so later edits from the view are registered with
            // the service again.
            _isSetting = false;
        }
        #endregion
    }
}
