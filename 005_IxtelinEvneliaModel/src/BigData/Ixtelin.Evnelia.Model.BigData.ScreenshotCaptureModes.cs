/*
 * Screenshot capture modes: FullScreen or Windowed.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum ScreenshotCaptureModes
	{
		FullScreen,
		Windowed
	}
}
