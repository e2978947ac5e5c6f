/*
 * Carries one share tip string, set through the constructor, as a message object.
 */
namespace Ixtelin.Evnelia.Model.Community
{
    public class ShareFileTipNotificationMessage
    {
        public string ShareFileTip { get; set; }

        public ShareFileTipNotificationMessage(string shareFileTip)
        {
            ShareFileTip = shareFileTip;
        }
    }
}
