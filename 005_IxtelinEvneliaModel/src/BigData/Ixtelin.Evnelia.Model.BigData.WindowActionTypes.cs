/*
 * Window actions; Window's schema lists these same five symbols in order.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum WindowActionTypes
	{
		Maximum,
		Minmum,
		Normal,
		Hide,
		Show
	}
}
