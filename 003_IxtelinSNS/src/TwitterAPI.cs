/*
 * Builds the Twitter API 1.1 endpoint URI for posting, by putting a resource path into the
 * configured base address. For example, a base ending in "/" and Text give
 * "…/1.1/statuses/update.json". Any other PostDataType returns null.
 */
using System;

namespace Ixtelin.SNS
{
    internal static class TwitterAPI
    {
        private static string BaseUri { get { return Properties.Settings.Default.TwitterBaseAddress + "1.1/{0}.json"; } }
        private static readonly string PostText = "statuses/update";
        private static readonly string PostPicture = "statuses/update_with_media";
        private static readonly string PostPictrueOrVideo = "http://api.twitpic.com/1/uploadAndPost.json";
        
        internal static string GetPostUri(PostDataType dataType)
        {
            switch (dataType)
            {
                case PostDataType.Text:
                    return String.Format(BaseUri, PostText);
                case PostDataType.Pictrue:
                    return String.Format(BaseUri, PostPicture);
                default:
                    return null;
            }
        }
    }
}
