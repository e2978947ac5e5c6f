/*
 * Cover kinds for a game: default, custom, or icon.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum GameCoverTypes
	{
		DefaultCover,
		CustomCover,
		Icon
	}
}
