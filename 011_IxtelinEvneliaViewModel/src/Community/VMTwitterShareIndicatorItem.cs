using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.SNS;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// A picture tweeted with its text, with the user's Twitter session.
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
            // IsLogin loads the user's saved tokens into the client.
            client.IsLogin(ConstantResource.CurrentUserAccount);
            Share(client, c => c.PostPictrueAsync(ShareFileInfo.FullPath, ShareFileInfo.Description));
        }

        protected override void CancelPost(SNSClient client)
        {
            client.CancelPostPicture();
        }
    }
}
