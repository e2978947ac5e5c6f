/*
 * Groups a game can be in: Normal, Favorite or Deleted.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum GameGroups
	{
		Normal,
		Favorite,
		Deleted
	}
}
