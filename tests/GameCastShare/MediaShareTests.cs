/*
 * Signs a user in with each network's client through the fixture's login flow, shares a picture
 * through the matching share indicator item, then reads the last status or post the server
 * recorded. The constructor registers the program's own app keys and sets a fresh user account
 * name, which the sign-in clients are built with.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Services.System;
using Ixtelin.Evnelia.Tests.Sns;
using Ixtelin.Evnelia.ViewModel.Community;
using Ixtelin.SNS;
using Ixtelin.Stubs.Servers.Sns;
using Xunit;

namespace Ixtelin.Evnelia.Tests.GameCastShare
{
    /// <summary>
    /// A screenshot shared by the share indicator items as the media pages start them, with the program's own app keys
    /// and the user's saved sign-in, against the social-network stand-ins.
    /// </summary>
    [Collection("Sns")]
    public class MediaShareTests
    {
        private readonly SnsFixture fixture;

        public MediaShareTests(SnsFixture fixture)
        {
            this.fixture = fixture;
            fixture.Server.Area<TwitterArea>().RegisterApp(ConstantResource.TwitterCustomKey, ConstantResource.TwitterCustomSecret);
            fixture.Server.Area<FacebookArea>().RegisterApp(ConstantResource.FacebookApplicationKey);
            // A new name per test instance, so a sign-in saved by one test is not found by the
            // next.
            ConstantResource.CurrentUserAccount = "player" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Shares the file as VMGamecastMedias hands it on ('#' escaped as %23) and waits until the item is no longer
        /// sharing (its success balloon needs WPF's string resources, which Mono lacks).
        /// </summary>
        private static async Task ShareAsync(VMShareIndicatorItemBase item, ShareFileInfoBase info, Action share)
        {
            // The assertions expect "Look #gg" to arrive, so the %23 must be turned back into '#'
            // on the way.
            info.Description = "Look #gg".Replace("#", "%23");
            item.ShareFileInfo = info;
            share();
            // Sharing must still be running right after share() returns.
            Assert.True(item.IsSharing);
            // Polls at most 300 times 100 ms, 30 seconds, before the next line fails.
            for (int i = 0; i < 300 && item.IsSharing; i++)
                await Task.Delay(100);
            Assert.False(item.IsSharing);
            Assert.Null(info.ErrorMessage);
        }

        [Fact]
        public async Task APictureIsTweetedWithTheSavedTokensAndItsTextAsTyped()
        {
            var signIn = new TwitterClient(ConstantResource.CurrentUserAccount, ConstantResource.TwitterCustomKey, ConstantResource.TwitterCustomSecret);
            // The login address is followed through the fixture and the result read back, which
            // saves the tokens the share item then uses.
            Assert.True(await signIn.AnalyseLoginResultAsync(await SnsFixture.FollowAsync(await signIn.GetLoginUriAsync())));
            string file = fixture.MakeFile("tweet.png", 20000);
            var item = new VMTwitterShareIndicatorItem();

            await ShareAsync(item, new TwitterShareFileInfo { FullPath = file }, item.SharePictureToTwitter);

            var status = fixture.Server.Area<TwitterArea>().Statuses.Last();
            Assert.Equal("Look #gg", status.Text);
            // The media has the 20000 bytes MakeFile wrote.
            Assert.Equal(20000, status.Media.Length);
        }

        [Fact]
        public async Task AScreenshotPostedToFacebookKeepsItsTextAsTyped()
        {
            var signIn = new FacebookClient(ConstantResource.CurrentUserAccount, ConstantResource.FacebookApplicationKey,
                ConstantResource.FacebookApplicationSecret, ConstantResource.FacebookCallback);
            Assert.True(signIn.AnalyseLoginResult(await SnsFixture.FollowAsync(signIn.GetLoginUri())));
            string file = fixture.MakeFile("post.png", 20000);
            // Screenshot sharing is what the check at 515 expects as a post to the "photos" edge.
            var item = new VMFacebookShareIndicatorItem { ShareCommandType = ShareCommandType.ShareScreenshotToFacebook };

            await ShareAsync(item, new FacebookShareFileInfo { FullPath = file }, item.SharePictureToFacebook);

            var post = fixture.Server.Area<FacebookArea>().Posts.Last();
            Assert.Equal("photos", post.Edge);
            Assert.Equal("Look #gg", post.Message);
        }
    }
}
