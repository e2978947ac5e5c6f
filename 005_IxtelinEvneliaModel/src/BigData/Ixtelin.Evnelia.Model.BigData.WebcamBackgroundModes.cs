/*
 * Webcam background modes: Original, dynamic background removal, or ChromaKey.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum WebcamBackgroundModes
	{
		Original,
		IntelRealSenseDynamicBackgroundRemoval,
		ChromaKey
	}
}
