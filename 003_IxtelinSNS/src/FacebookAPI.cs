/*
 * Turns a post data type into the Graph API address for posting text, a picture or a video by
 * putting a fixed path into a base URI; any other type gives null.
 */
namespace Ixtelin.SNS
{
    using System;

    internal static class FacebookAPI
    {
        private static string BaseUri { get { return Properties.Settings.Default.FacebookGraphBaseAddress + "{0}"; } }

        public static readonly string PostText = "me/feed";

        public static readonly string PostPicture = "me/photos";

        public static readonly string PostVideo = "me/videos";

        /// <summary>Gets the post uri.</summary>
        /// <param name="dataType">Type of the data.</param>
        /// <returns>String.</returns>
        internal static string GetPostUri(PostDataType dataType)
        {
            switch (dataType)
            {
                case PostDataType.Text:
                    {
                        return string.Format(BaseUri, PostText);
                    }

                case PostDataType.Pictrue:
                    {
                        return string.Format(BaseUri, PostPicture);
                    }

                case PostDataType.Video:
                    {
                        return string.Format(BaseUri, PostVideo);
                    }

                // Any other value, including an integer cast to PostDataType, returns null instead
                // of throwing.
                default:
                    return null;
            }
        }
    }
}
