/*
 * Navigation bar actions, with current page change as the only member.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum NavigationBarActionTypes
	{
		CurrentPageChanged
	}
}
