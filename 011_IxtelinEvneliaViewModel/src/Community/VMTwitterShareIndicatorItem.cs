using System;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.SNS;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// A picture tweeted with its text, with the user's Twitter session (signed in when there is none).
    /// </summary>
    public class VMTwitterShareIndicatorItem : VMShareIndicatorItemBase
    {
        public override CancelBackgrounShareType ShareKind
        {
            get { return CancelBackgrounShareType.Cancel_Twitter; }
        }

        public void SharePictureToTwitter()
        {
            var client = new TwitterClient(ConstantResource.CurrentUserAccount, ConstantResource.TwitterCustomKey, ConstantResource.TwitterCustomSecret);
            Action post = () => Share(client, c => c.PostPictrueAsync(ShareFileInfo.FullPath, ShareFileInfo.Description));
            // IsLogin loads the user's saved tokens into the client; without them the user signs in to Twitter first.
            if (client.IsLogin(ConstantResource.CurrentUserAccount))
            {
                post();
                return;
            }
            client.AuthenticationUriAsync(result =>
            {
                if (result == AuthResult.Succeed)
                {
                    post();
                }
            });
        }

        protected override void CancelPost(SNSClient client)
        {
            client.CancelPostPicture();
        }
    }
}
