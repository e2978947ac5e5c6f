/*
 * Carries a sender object and a new avatar bitmap together as one notification payload.
 */
using System.Windows.Media.Imaging;

namespace Ixtelin.Evnelia.Model.SSO
{
    public class UserAvatarChangedNotifyMessage
    {
        public object Sender { get; set; }
        public BitmapSource Avatar { get; set; }
    }
}
