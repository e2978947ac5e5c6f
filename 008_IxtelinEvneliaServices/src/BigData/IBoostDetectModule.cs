/*
 * Extends IDetectModule with boost and restore calls, each keyed by a game name and a type. It
 * also has an initial and a changed settings call that share one parameter list.
 */
using System.Collections.Generic;
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.BigData
{
    public interface IBoostDetectModule : IDetectModule
    {
        void Boost(string gameName, BoostTypes type);
        void Restore(string gameName, RestoreTypes type);
        /// <summary>
        /// Hotkeys arrive as strings, while the chosen processes, services and other settings
        /// arrive as lists.
        /// </summary>
        void InitBoostSetting(bool AutomaticBoost, string BoostHotkey, string RestoreHotkey, string ExitGameDesktopHotkey, bool isCustom, IList<string> BoostProcesses, IList<string> BoostServices, IList<string> OtherSettings);
        void ChangeBoostSetting(bool AutomaticBoost, string BoostHotkey, string RestoreHotkey, string ExitGameDesktopHotkey, bool isCustom, IList<string> BoostProcesses, IList<string> BoostServices, IList<string> OtherSettings);
    }
}
