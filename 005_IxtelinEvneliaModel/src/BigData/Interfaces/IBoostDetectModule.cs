/*
 * Declares a detect module for boost events. BeginBoost names a game and a BoostTypes, RecordBoost
 * adds suspended-process and freed-RAM counts, and Restore names a RestoreTypes. InitBoostSetting
 * and ChangeBoostSetting share one parameter list.
 */
using System.Collections.Generic;
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
	public interface IBoostDetectModule : IDetectModule
	{
		void BeginBoost(string gameName, BoostTypes type);

		void RecordBoost(int suspendedProcessCount, int freedRAM);

		void Restore(string gameName, RestoreTypes type);

		void InitBoostSetting(bool AutomaticBoost, string BoostHotkey, string RestoreHotkey, string ExitGameDesktopHotkey, bool isCustom, IList<string> BoostProcesses, IList<string> BoostServices, IList<string> OtherSettings);

		void ChangeBoostSetting(bool AutomaticBoost, string BoostHotkey, string RestoreHotkey, string ExitGameDesktopHotkey, bool isCustom, IList<string> BoostProcesses, IList<string> BoostServices, IList<string> OtherSettings);
	}
}
