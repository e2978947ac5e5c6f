/*
 * Exercises FacebookClient against the fixture's server: sign-in by taking the access token from
 * the callback fragment, text, picture and video posts, an aged token, a revoked token, a
 * cancelled upload and sign-out. Each test signs in its own account through SignedInAsync, so no
 * test relies on another's saved token. Results are checked against the server's FacebookArea
 * record of what it received. Uploads are started without awaiting, and their outcome is read from
 * the completion event that SnsFixture.NextCompletion subscribed to beforehand.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.SNS;
using Ixtelin.Stubs.Servers.Sns;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Sns
{
    /// <summary>
    /// Every class in the "Sns" collection shares one SnsFixture. xUnit runs the tests of a
    /// collection one at a time, so the shared token file and the server's Posts list are not
    /// changed by two tests at once.
    /// </summary>
    [Collection("Sns")]
    public class FacebookClientTests
    {
        private readonly SnsFixture fixture;
        /// <summary>
        /// Fetched on each access, so Posts.Last() is always the newest post the server stored.
        /// </summary>
        private FacebookArea Facebook { get { return fixture.Server.Area<FacebookArea>(); } }

        public FacebookClientTests(SnsFixture fixture)
        {
            this.fixture = fixture;
        }

        private FacebookClient NewClient(string account)
        {
            return new FacebookClient(account, SnsFixture.FacebookAppId, "app-secret", SnsFixture.FacebookCallback);
        }

        private async Task<FacebookClient> SignedInAsync(string account)
        {
            var client = NewClient(account);
            // AnalyseLoginResult gives null while the address is not the callback, false for an
            // error callback and true once a token is taken. Asserting true here makes a failed
            // sign-in fail in the helper instead of in a later step.
            Assert.True(client.AnalyseLoginResult(await SnsFixture.FollowAsync(client.GetLoginUri())));
            return client;
        }

        [Fact]
        public async Task SignsInWithTheTokenOfTheCallbackFragment()
        {
            var client = NewClient("alice");
            // IsTokenTimeout reads true while a usable token is stored. It reads false before
            // sign-in (here) and for a token stamped 121 minutes back
            // (ATimedOutTokenPostsNothing).
            Assert.False(await client.IsTokenTimeout());

            Uri login = client.GetLoginUri();
            Assert.Null(client.AnalyseLoginResult(login));
            // The query carries error parameters and the fragment has no access_token, so this
            // callback is a refusal (false), not a page to keep waiting on (null).
            Assert.False(client.AnalyseLoginResult(new Uri(SnsFixture.FacebookCallback + "?error=access_denied&error_reason=user_denied#_=_")));
            Uri callback = await SnsFixture.FollowAsync(login);
            Assert.StartsWith(SnsFixture.FacebookCallback + "#access_token=", callback.AbsoluteUri);
            Assert.True(client.AnalyseLoginResult(callback));

            Assert.True(await client.IsTokenTimeout());
            // Parameterless clients have no token in memory, so these checks show the token was
            // saved under the account name.
            Assert.True(new FacebookClient().IsLogin("alice"));
            Assert.False(new FacebookClient().IsLogin("bob"));
        }

        [Fact]
        public async Task PostsText()
        {
            var client = await SignedInAsync("carol");

            Assert.True(await client.PostTextAsync("GG everyone"));

            Assert.Equal("GG everyone", Facebook.Posts.Last().Message);
            Assert.Equal("feed", Facebook.Posts.Last().Edge);
        }

        [Fact]
        public async Task PostsAPictureFromAFile()
        {
            var client = await SignedInAsync("dave");
            string file = fixture.MakeFile("screen.jpg", 90000);
            // Subscribing before the upload starts means a quick completion can't fire unheard and
            // leave the wait to run into its 30-second limit.
            var done = SnsFixture.NextCompletion(client);

            client.PostPictrueAsync(file, "Look at this");

            HttpSendResult result = await done;
            Assert.Equal(ResultType.Succeed, result.status);
            // OnlyKey carries the file path, which lets a caller match each completion to its
            // upload.
            Assert.Equal(file, result.OnlyKey);
            var post = Facebook.Posts.Last();
            Assert.Equal("photos", post.Edge);
            Assert.Equal("Look at this", post.Message);
            Assert.Equal("screen.jpg", post.FileName);
            Assert.Equal(File.ReadAllBytes(file), post.Data);
        }

        [Fact]
        public async Task PostsAVideoFromAFileWithTitleAndDescription()
        {
            var client = await SignedInAsync("erin");
            string file = fixture.MakeFile("clip.mp4", 300000);
            var done = SnsFixture.NextCompletion(client);

            client.PostVideoAsync(file, "Clutch", "1 vs 5");

            Assert.Equal(ResultType.Succeed, (await done).status);
            var post = Facebook.Posts.Last();
            Assert.Equal("videos", post.Edge);
            Assert.Equal("Clutch", post.Title);
            Assert.Equal("1 vs 5", post.Description);
            Assert.Equal(File.ReadAllBytes(file), post.Data);
        }

        [Fact]
        public async Task ATimedOutTokenPostsNothing()
        {
            var client = await SignedInAsync("frank");
            // The stored token is 121 minutes old.
            var old = new SNSFacebookProperty.PropertyData(DateTime.Now.AddMinutes(-121), "frank", SNSFacebookProperty.Get("frank").strAccessToken);
            // Overwrites the token file with the same token and an older timestamp, so the client
            // sees a token 121 minutes old.
            XmlHelper.Serialize(SNSFacebookProperty.FacebookTokenPath, XmlHelper.Serialize(old));
            int before = Facebook.Posts.Count;
            var done = SnsFixture.NextCompletion(client);

            Assert.False(await client.IsTokenTimeout());
            client.PostPictrueAsync(fixture.MakeFile("late.jpg", 1000), "late");

            HttpSendResult result = await done;
            Assert.Equal(ResultType.Failed, result.status);
            Assert.Equal(HttpSendErrorCode.AccessTokenTimeOut, result.nErrorCode);
            // The picture fails with AccessTokenTimeOut and the text post returns false. The
            // unchanged count shows neither request reached the server.
            Assert.False(await client.PostTextAsync("late"));
            Assert.Equal(before, Facebook.Posts.Count);
        }

        [Fact]
        public async Task AnUnauthorizedUploadEndsTheSession()
        {
            var client = await SignedInAsync("gina");
            // The server now rejects the token the client still holds, so the failure comes from
            // the server's answer and not from the client's age check.
            Facebook.RevokeTokens();
            var done = SnsFixture.NextCompletion(client);

            client.PostPictrueAsync(fixture.MakeFile("revoked.jpg", 1000), "x");

            HttpSendResult result = await done;
            Assert.Equal(HttpSendErrorCode.UnAuthorize, result.nErrorCode);
            // An UnAuthorize answer also drops the account's saved login.
            Assert.False(client.IsLogin("gina"));
        }

        [Fact]
        public async Task CancellingAVideoUploadReportsCanceled()
        {
            var client = await SignedInAsync("hank");
            // A 3,000,000-byte file gives the upload time to report progress before it ends, so
            // the handler can cancel while it is running.
            string file = fixture.MakeFile("long.mp4", 3000000);
            int before = Facebook.Posts.Count;
            client.HttpSendProgress += (s, e) => client.CancelPostVideo();
            var done = SnsFixture.NextCompletion(client);

            client.PostVideoAsync(file, "long", "long");

            Assert.Equal(ResultType.Canceled, (await done).status);
            // No video was stored, so the cancel stopped the upload before the server kept it.
            Assert.Equal(before, Facebook.Posts.Count);
        }

        [Fact]
        public async Task SigningOutForgetsTheTokens()
        {
            await SignedInAsync("ivan");

            // ClearFacebookSession is static and takes no account, yet a fresh client afterwards
            // finds no login for the account that just signed in.
            SNSClient.ClearFacebookSession();

            Assert.False(new FacebookClient().IsLogin("ivan"));
        }
    }
}
