/*
 * Tweaks actions: import, export, two optimize modes, two reverts.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum TweaksActionTypes
	{
		Import,
		Export,
		CustomOptimized,
		RecommendedOptimized,
		RevertToWindowsDefault,
		RevertToIxtelinDefault
	}
}
