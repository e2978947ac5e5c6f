/*
 * Add and Remove actions for deals wishlist records.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum DealsWishlistActionTypes
	{
		Add,
		Remove
	}
}
