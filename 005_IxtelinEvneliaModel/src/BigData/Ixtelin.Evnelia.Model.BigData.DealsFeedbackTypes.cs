/*
 * What deals feedback targets: the cover or the price.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum DealsFeedbackTypes
	{
		Cover,
		Price
	}
}
