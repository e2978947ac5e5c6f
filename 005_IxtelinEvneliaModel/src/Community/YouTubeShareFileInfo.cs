/*
 * Extends the shared-file base with a YouTubeShareCategory value that raises no change
 * notification.
 */
namespace Ixtelin.Evnelia.Model.Community
{
    /// <summary>
    /// Describes youtube share file info.
    /// </summary>
    public class YouTubeShareFileInfo : ShareFileInfoBase
    {
        public YouTubeShareCategory YouTubeShareCategory {get; set;}
   }
}
