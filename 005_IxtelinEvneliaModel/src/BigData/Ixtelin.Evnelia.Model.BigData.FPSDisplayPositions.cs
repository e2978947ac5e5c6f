/*
 * The four screen corners where the FPS display can sit.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum FPSDisplayPositions
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
