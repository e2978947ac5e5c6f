/*
 * Uploads the share item's file to YouTube through a YoutubeClient built from the current account
 * and the app's YouTube keys. The common Share flow of the base class runs the upload, and
 * CancelPost lets that flow stop it.
 */
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.SNS;

namespace Ixtelin.Evnelia.ViewModel.Community
{
    /// <summary>
    /// A video uploaded to YouTube with its title, description and category, with the user's YouTube session.
    /// </summary>
    public class VMYouTubeShareIndicatorItem : VMShareIndicatorItemBase
    {
        public override CancelBackgrounShareType ShareKind
        {
            get { return CancelBackgrounShareType.Cancel_Youtube; }
        }

        public void ShareVideoToYouTube()
        {
            var info = ShareFileInfo as YouTubeShareFileInfo;
            // When the share info is not YouTube-specific, the category falls back to Games,
            // passed as the enum member's name.
            string category = info != null ? info.YouTubeShareCategory.ToString() : YouTubeShareCategory.Games.ToString();
            Share(new YoutubeClient(ConstantResource.CurrentUserAccount, ConstantResource.YoutubeCustomKey, ConstantResource.YoutubeCustomSecret,
                    ConstantResource.YoutubeDevelopKey, ConstantResource.YoutubeCallback),
                c => c.PostVideoAsync(ShareFileInfo.FullPath, ShareFileInfo.Title, ShareFileInfo.Description, string.Empty, category));
        }

        protected override void CancelPost(SNSClient client)
        {
            // The base class calls this with the client it created in Share, so the cancel reaches
            // the upload that is running.
            client.CancelPostVideo();
        }
    }
}
