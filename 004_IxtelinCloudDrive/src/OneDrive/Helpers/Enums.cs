/*
 * Choices for the OAuth 2.0 token flow and for upload overwrite handling.
 */
namespace Ixtelin.CloudDrive.OneDrive.Helpers
{
    public enum OAuth20TokenFlows
    {
        Token, Code
    }

    public enum UploadOverwrite
    {
        True, False, ChooseNewName
    }
}
