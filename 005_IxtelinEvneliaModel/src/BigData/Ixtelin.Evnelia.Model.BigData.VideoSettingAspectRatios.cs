/*
 * Video aspect ratio sizes, with Orignal first and Smallest last.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum VideoSettingAspectRatios
	{
		Orignal,
		Medium,
		Small,
		Smallest
	}
}
