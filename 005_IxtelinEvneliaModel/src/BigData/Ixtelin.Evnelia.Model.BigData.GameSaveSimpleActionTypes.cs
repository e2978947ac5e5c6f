/*
 * Simple game save actions: manual sync, enabling and disabling.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum GameSaveSimpleActionTypes
	{
		ManualSync,
		EnableGameSave,
		DisableGameSave
	}
}
