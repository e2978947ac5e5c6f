/*
 * Declares FPS detect Init and Change, each taking a UserConfig.
 */
using Ixtelin.Evnelia.Model.System;
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
	public interface IFPSDetectModule : IDetectModule
	{
		void Init(UserConfig userConfig);

		void Change(UserConfig userConfig);
	}
}
