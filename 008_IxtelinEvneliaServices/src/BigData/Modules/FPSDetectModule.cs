/*
 * Turns the user's FPS overlay settings into FPSConfig events and writes the accumulated list to
 * FPSConfig.avro. Init and Change only append an event and do not write, so their data reaches the
 * file only on a later serialization call. The conversion maps the enabled flag directly, converts
 * the stored numeric hotkey into readable text, and maps the overlay position to the matching
 * display position.
 */
namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    using Microsoft.Win32;
    using Model.BigData;
    using Model.BigData.Interfaces;
    using Model.Core;
    using Model.System;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Text;
    using global::System.Text.RegularExpressions;
    using global::System.Threading.Tasks;
    using global::System.Windows.Input;
    using Ixtelin.DCS;

    internal class FPSDetectModule : BaseDetectModule, IFPSDetectModule
    {
        private const string FPSConfigAvroDataFileName = "FPSConfig.avro";

        private IList<FPSConfig> _fpsConfigs = new List<FPSConfig>();

        /// <summary>
        /// The regex accepts a number, optionally followed by '+' and a second number, with spaces
        /// allowed. Because it only admits digits, the later int.Parse calls always receive digit
        /// strings.
        /// </summary>
        private static Regex ShortcutRegex = new Regex(@"^\s*\d+(\s*[+]\s*\d+)?\s*$");

        public override Task SerializeAvroDataToFileAync()
        {
            if (_fpsConfigs.Count == 0)
            {
                return Task.FromResult<object>(null);
            }

            var fullPath = Path.Combine(Directory, FPSConfigAvroDataFileName);
            return dcsService.SerializeAvroDataToFileAync(_fpsConfigs, DCSService.Metas, fullPath);
        }

        /// <summary>
        /// Init and Change build identical records and differ only in ActionType.
        /// </summary>
        public void Init(UserConfig userConfig)
        {
            var item = UserConfigToFPSConfig(userConfig);
            item.ActionType = FPSConfigActionTypes.Init;
            _fpsConfigs.Add(item);
        }

        public void Change(UserConfig userConfig)
        {
            var item = UserConfigToFPSConfig(userConfig);
            item.ActionType = FPSConfigActionTypes.Changed;
            _fpsConfigs.Add(item);
        }

        private FPSConfig UserConfigToFPSConfig(UserConfig userConfig)
        {
            return new FPSConfig()
            {
                Timestamp = DCSFormater.GetUtcNow(),
                IsEnabled = userConfig.EnableBenchmarking,
                DisplayHideShortcut = GetShortcutName(userConfig.BenchmarkingHotkey),
                DisplayPosition = FPSPositionToFPSDisplayPositions(userConfig.FpsPosition)
            };
        }

        private FPSDisplayPositions FPSPositionToFPSDisplayPositions(FpsPosition position)
        {
            switch (position)
            {
                case FpsPosition.LeftTop:
                    return FPSDisplayPositions.TopLeft;
                case FpsPosition.LeftBottom:
                    return FPSDisplayPositions.BottomLeft;
                case FpsPosition.RightBottom:
                    return FPSDisplayPositions.BottomRight;
                case FpsPosition.RightTop:
                    return FPSDisplayPositions.TopRight;
                // Any position not listed falls back to TopLeft.
                default:
                    return FPSDisplayPositions.TopLeft;
            }
        }

        private string GetShortcutName(string shortcut)
        {
            // Empty, whitespace or badly formed hotkeys give an empty name rather than an
            // exception.
            if (string.IsNullOrWhiteSpace(shortcut))
            {
                return string.Empty;
            }

            if (!ShortcutRegex.IsMatch(shortcut))
            {
                return string.Empty;
            }

            var keys = shortcut.Split('+');
            if (keys.Length == 0)
            {
                return string.Empty;
            }

            if (keys.Length == 1)
            {
                return GetKeyName(keys[0].Trim());
            }

            // For "6+146", the modifier value 6 holds Control and Shift and key 146 maps to "`",
            // which gives "Ctrl+Shift+`". The second part is not trimmed, but int.Parse accepts
            // surrounding spaces by default.
            return string.Format("{0}+{1}", GetModifierKeysName(keys[0]), GetKeyName(keys[1]));
        }

        private string GetModifierKeysName(string mkeyValue)
        {
            // The number is read as a ModifierKeys bit set. Only Control, Shift and Alt are
            // checked, and they are always printed in that order.
            ModifierKeys mkeyFlag = (ModifierKeys)Enum.ToObject(typeof(ModifierKeys), int.Parse(mkeyValue));
            StringBuilder mkeyStr = new StringBuilder();

            if (mkeyFlag.HasFlag(ModifierKeys.Control))
            {
                mkeyStr.Append("Ctrl+");
            }

            if (mkeyFlag.HasFlag(ModifierKeys.Shift))
            {
                mkeyStr.Append("Shift+");
            }

            if (mkeyFlag.HasFlag(ModifierKeys.Alt))
            {
                mkeyStr.Append("Alt+");
            }

            // If none of the three flags is set, for example "0+146", an empty string is returned
            // and the full name becomes "+`".
            if (mkeyStr.Length == 0)
            {
                return string.Empty;
            }

            // This drops the trailing '+' added after the last modifier.
            return mkeyStr.ToString().Substring(0, mkeyStr.Length - 1);
        }

        private string GetKeyName(string keyValue)
        {
            // A few key values are mapped by hand to punctuation characters, and several pairs of
            // values give the same character. Values not listed here fall through to KeyConverter.
            var key = int.Parse(keyValue);
            switch (key)
            {
                case 146:
                    return "`";

                case 87:
                case 143:
                    return "-";

                case 141:
                    return "=";

                case 149:
                    return "[";

                case 151:
                    return "]";

                case 140:
                    return ";";

                case 152:
                    return "'";

                case 150:
                    return "\\";

                case 142:
                    return ",";

                case 88:
                case 144:
                    return ".";

                case 89:
                case 145:
                    return "/";

                case 84:
                    return "*";

                case 85:
                    return "+";

                default:
                    // For values with no entry above, the text comes from KeyConverter's
                    // invariant-culture conversion.
                    var kc = new KeyConverter();
                    return kc.ConvertToInvariantString(key);
            }
        }
    }
}
