/*
 * Holds an expiration time and the next expected ranges, both as plain strings.
 */
namespace Ixtelin.CloudDrive.OneDrive.Models
{
    public class UploadFragmentResult
    {
        public string expirationDateTime { get; set; }
        public string nextExpectedRanges { get; set; }
    }
}
