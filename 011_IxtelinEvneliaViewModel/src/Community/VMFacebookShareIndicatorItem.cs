/*
 * Each share builds a new Facebook client from the current account and the application key, secret
 * and callback, then passes a picture or video post to the base Share, which starts the upload and
 * follows its progress. Cancelling calls the picture or video cancel on that same client.
 */
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.SNS;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// A screenshot or video shared to Facebook (feed photos / videos) with the user's Facebook session.
    /// </summary>
    public class VMFacebookShareIndicatorItem : VMShareIndicatorItemBase
    {
        public override CancelBackgrounShareType ShareKind
        {
            get { return CancelBackgrounShareType.Cancel_Facebook; }
        }

        public void SharePictureToFacebook()
        {
            Share(CreateClient(), c => c.PostPictrueAsync(ShareFileInfo.FullPath, ShareFileInfo.Description));
        }

        public void ShareVideoToFacebook()
        {
            Share(CreateClient(), c => c.PostVideoAsync(ShareFileInfo.FullPath, ShareFileInfo.Title, ShareFileInfo.Description));
        }

        protected override void CancelPost(SNSClient client)
        {
            // Only ShareScreenshotToFacebook counts as a picture share; any other command type
            // cancels a video post.
            if (ShareCommandType == ShareCommandType.ShareScreenshotToFacebook)
                client.CancelPostPicture();
            else
                client.CancelPostVideo();
        }

        private static SNSClient CreateClient()
        {
            return new FacebookClient(ConstantResource.CurrentUserAccount, ConstantResource.FacebookApplicationKey,
                ConstantResource.FacebookApplicationSecret, ConstantResource.FacebookCallback);
        }
    }
}
