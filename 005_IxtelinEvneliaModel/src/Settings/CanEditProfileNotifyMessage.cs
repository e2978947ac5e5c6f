/*
 * Message object carrying one flag, CanEdit, and nothing else.
 */
namespace Ixtelin.Evnelia.Model.Settings
{
    public class CanEditProfileNotifyMessage
    {
        public bool CanEdit{get;set;}

        public CanEditProfileNotifyMessage()
        {
        }
    }
}
