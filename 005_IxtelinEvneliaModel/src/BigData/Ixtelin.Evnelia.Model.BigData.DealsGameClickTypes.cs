/*
 * Which part of a deals game the user clicked.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum DealsGameClickTypes
	{
		DetailClicked,
		ImageOrVideoClicked,
		ComparePriceClicked
	}
}
