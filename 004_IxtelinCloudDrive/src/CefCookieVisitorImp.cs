using Ixtelin.CloudDrive.ToolKit;

namespace Ixtelin.CloudDrive
{
    /// <summary>
    /// Deletes the browser cookies whose domain or path holds the key (the drive's login site), so the
    /// next login asks for the account again.
    /// </summary>
    public class CefCookieVisitorImp : DeleteCookieVisitor
    {
        public CefCookieVisitorImp(string key)
        {
            Key = key;
        }
    }
}
