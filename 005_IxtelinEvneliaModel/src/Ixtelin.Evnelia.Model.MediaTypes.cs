/*
 * Media filters; All is the default type in GetRecordingFiles.
 */
namespace Ixtelin.Evnelia.Model
{
	public enum MediaTypes
	{
		All,
		Video,
		Picture
	}
}
