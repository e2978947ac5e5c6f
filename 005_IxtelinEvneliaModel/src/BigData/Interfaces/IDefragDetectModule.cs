/*
 * Declares two parameterless events: performing defrag and adding a custom folder.
 */
namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
	public interface IDefragDetectModule : IDetectModule
	{
		void PerformDefrag();

		void AddCustomFolder();
	}
}
