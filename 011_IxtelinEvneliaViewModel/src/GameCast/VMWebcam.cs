/*
 * Keeps the show/hide webcam hotkey in step with the FPS service's shortcut configuration and
 * lists the camera devices found through WMI. InitEvent loads the current hotkey and subscribes to
 * configuration changes, and Cleanup unsubscribes. Keys that arrive from the configuration are
 * applied with isSetting raised, so they are not registered again as a new hotkey. A key the user
 * enters is registered through SetHotkey instead, and an "Occupy" error appears on the key when
 * the service refuses it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Evnelia.ViewModel.GameCast
{
    /// <summary>
    /// The webcam module of the game cast (in-game page and its own page): the cameras found on the machine and the
    /// hotkey that shows or hides the webcam in the game.
    /// </summary>
    public class VMWebcam : ValidationBaseViewModel
    {
        /// <summary>
        /// Raised by SetConfig while it copies a key from the configuration, so the WebcamKey
        /// setter skips registering it.
        /// </summary>
        private bool isSetting;

        private string webcamKey;
        public string WebcamKey
        {
            get { return webcamKey; }
            set
            {
                if (webcamKey != value)
                {
                    webcamKey = value;
                    RaisePropertyChanged(() => this.WebcamKey);
                    if (!isSetting)
                    {
                        // An empty error string clears the validation message when registration
                        // succeeds.
                        SetError(() => this.WebcamKey, FPSService.Instance.SetHotkey(webcamKey, HotkeyType.ShowHideWebCamHotkey, true, false, true) ? string.Empty : "Occupy");
                    }
                }
            }
        }

        private List<string> devices = new List<string>();
        public List<string> Devices
        {
            get { return devices; }
            private set
            {
                devices = value;
                RaisePropertyChanged(() => this.Devices);
                // IsDeviceFound is derived from the list, so it is raised every time the list is
                // replaced.
                RaisePropertyChanged(() => this.IsDeviceFound);
            }
        }

        public bool IsDeviceFound
        {
            get { return devices.Count > 0; }
        }

        public void InitEvent()
        {
            // Removing the handler first means repeated InitEvent calls never attach it twice. The
            // current config is loaded before the handler is attached.
            FPSConfigManager.ShortcutKeyConfigChanged -= FPSConfigManager_ShortcutKeyConfigChanged;
            SetConfig(FPSConfigManager.AllConfig.ShortcutKeyConfig);
            FPSConfigManager.ShortcutKeyConfigChanged += FPSConfigManager_ShortcutKeyConfigChanged;
        }

        public override void Cleanup()
        {
            FPSConfigManager.ShortcutKeyConfigChanged -= FPSConfigManager_ShortcutKeyConfigChanged;
            base.Cleanup();
        }

        /// <summary>
        /// Looks for the cameras (Plug and Play camera and imaging devices); throws where WMI can't be asked.
        /// </summary>
        public void ScanSimbaDevice()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_PnPEntity WHERE PNPClass = 'Camera' OR PNPClass = 'Image'"))
            {
                // Entries with a missing or empty Name are dropped; duplicate names are kept.
                Devices = searcher.Get().Cast<ManagementBaseObject>().Select(m => m["Name"] as string).Where(n => !string.IsNullOrEmpty(n)).ToList();
            }
        }

        private void SetConfig(ShortcutKeyConfig config)
        {
            isSetting = true;
            WebcamKey = config.ShowHideWebcamHotkey;
            isSetting = false;
        }

        private void FPSConfigManager_ShortcutKeyConfigChanged(object sender, ShortcutKeyConfig e)
        {
            SetConfig(e);
        }
    }
}
