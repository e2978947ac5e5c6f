/*
 * Kinds of shared content: Screenshot or Video.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum SharingContentTypes
	{
		Screenshot,
		Video
	}
}
