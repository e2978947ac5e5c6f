/*
 * Screenshot file formats: BMP, JPEG and PNG.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum ScreenshotFileTypes
	{
		BMP,
		JPEG,
		PNG
	}
}
