/*
 * Keeps the FPS-counter options of the shared UserConfig and pushes them to the native
 * FPSController module whenever one changes. Each setter writes the config, calls ApplySettings
 * and then notifies the view. ApplySettings sends the on/off state, the position and the parsed
 * hotkey to the module and saves the config. The config is fetched again when the view loads and
 * saved when it unloads.
 */
namespace Ixtelin.Evnelia.ViewModel.Utilities
{
    using System;
    using Model.Core;
    using Model.System;
    using Ixtelin.Evnelia.ImportLibrary;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.System;

    /// <summary>
    /// FPS 计数器：开关、快捷键（"控制键+按键"，如 "3+49"）和显示位置，写入用户配置并交给 K_FPS 模块
    /// </summary>
    public class VMFps : SlideBaseViewModel
    {
        private UserConfig _userConfig;

        public VMFps()
        {
            this.Index = 5;
            // This may be null when no UserConfig is stored. Every property then reads a default
            // (false, null, LeftTop) and ignores writes.
            _userConfig = DataRepository.Default["UserConfig"] as UserConfig;
        }

        public bool EnableBenchmarking
        {
            get { return _userConfig != null && _userConfig.EnableBenchmarking; }
            set
            {
                if (_userConfig == null || _userConfig.EnableBenchmarking == value)
                {
                    return;
                }

                _userConfig.EnableBenchmarking = value;
                this.ApplySettings();
                this.RaisePropertyChanged("EnableBenchmarking");
            }
        }

        public string BenchmarkingHotkey
        {
            get { return _userConfig == null ? null : _userConfig.BenchmarkingHotkey; }
            set
            {
                if (_userConfig == null || _userConfig.BenchmarkingHotkey == value)
                {
                    return;
                }

                _userConfig.BenchmarkingHotkey = value;
                this.ApplySettings();
                this.RaisePropertyChanged("BenchmarkingHotkey");
            }
        }

        public FpsPosition FpsPosition
        {
            get { return _userConfig == null ? FpsPosition.LeftTop : _userConfig.FpsPosition; }
            set
            {
                if (_userConfig == null || _userConfig.FpsPosition == value)
                {
                    return;
                }

                _userConfig.FpsPosition = value;
                this.ApplySettings();
                this.RaisePropertyChanged("FpsPosition");
            }
        }

        public void OnViewLoaded()
        {
            _userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            // An empty property name tells WPF bindings that every property changed, so all three
            // values are re-read from the freshly fetched config.
            this.RaisePropertyChanged(string.Empty);
        }

        public void OnViewUnloaded()
        {
            if (_userConfig != null)
            {
                // The save is started without being awaited.
                ConfigService.SaveUserConfigAsync(_userConfig);
            }
        }

        /// <summary>
        /// 把用户配置中的 FPS 设置交给 K_FPS 模块（程序在用户登录后也调用一次）
        /// </summary>
        public void ApplySettings()
        {
            try
            {
                FPSController.SetFPSDisplayEnable(_userConfig.EnableBenchmarking);
                // The module receives the enum's numeric value.
                FPSController.SetFpsPos((int)_userConfig.FpsPosition);

                int modifiers, key;
                // A hotkey that does not parse leaves the module's current hotkey as it was, while
                // on/off and position still apply. Example: "3+49" gives modifiers 3, so Control
                // is 1, Alt is 1 and Shift is 0, and the call becomes SetFPSHotKey(49, 1, 1, 0).
                if (TryParseHotkey(_userConfig.BenchmarkingHotkey, out modifiers, out key))
                {
                    // ModifierKeys: Alt = 1, Control = 2, Shift = 4
                    FPSController.SetFPSHotKey(key, (modifiers & 2) != 0 ? 1 : 0, (modifiers & 1) != 0 ? 1 : 0, (modifiers & 4) != 0 ? 1 : 0);
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[VMFps] ApplySettings failed.\r\n{0}", ex));
            }
            // This sits outside the try, so the config is saved even when a module call throws.
            ConfigService.SaveUserConfigAsync(_userConfig);
        }

        private static bool TryParseHotkey(string hotkey, out int modifiers, out int key)
        {
            modifiers = 0;
            key = 0;
            // A null hotkey becomes "", which splits into one empty part, so TryParse fails and
            // the method returns false. A single number such as "49" is a key with no modifiers.
            // Three or more parts are rejected.
            var parts = (hotkey ?? string.Empty).Split('+');
            if (parts.Length == 1)
            {
                return int.TryParse(parts[0], out key);
            }
            return parts.Length == 2 && int.TryParse(parts[0], out modifiers) && int.TryParse(parts[1], out key);
        }
    }
}
