/*
 * Game save sync actions: sync toggle, save locations change, init.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum GameSaveSyncInformationActionTypes
	{
		ChangeIsSyncEnabled,
		ChangeSaveLocations,
		Init
	}
}
