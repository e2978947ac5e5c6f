/*
 * Outcomes of a load: still running, finished, cancelled or failed.
 */
namespace Ixtelin.Evnelia.ViewModel.GameStore
{
	public enum LastestLoadStatuses
	{
		Loading,
		Loaded,
		Cancel,
		LoadFailed
	}
}
