/*
 * Holds five fixed lowercase strings, such as "albums" and "photos", as static readonly fields
 * that can't be reassigned.
 */
namespace Ixtelin.CloudDrive.OneDrive.Helpers
{
    public static class QueryFilters
    {
        public static readonly string albumns = "albums";
        public static readonly string audio = "audio";
        public static readonly string folders = "folders";
        public static readonly string photos = "photos";
        public static readonly string videos = "videos";
    }
}
