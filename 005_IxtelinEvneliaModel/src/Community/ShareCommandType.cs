namespace Ixtelin.Evnelia.Model.Community
{
    public enum ShareCommandType
    {
        /// <summary>
        /// 分享截图 到FB
        /// </summary>
        ShareScreenshotToFacebook,
        /// <summary>
        /// 分享视频 到FB
        /// </summary>
        ShareVideoToFacebook,
        /// <summary>
        /// 分享视频到Youtube
        /// </summary>
        ShareVideoToYouTube,
        /// <summary>
        /// 分享图片到Twitter
        /// </summary>
        SharePictureToTwitter,
    }
}
