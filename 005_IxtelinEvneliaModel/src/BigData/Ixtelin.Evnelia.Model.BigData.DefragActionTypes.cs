/*
 * Defrag actions: running a defrag or adding a custom folder.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum DefragActionTypes
	{
		PerformDefrag,
		AddedCustomFolder
	}
}
