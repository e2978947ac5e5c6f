/*
 * Exercises YoutubeClient's OAuth 2.0 sign-in, where the code is read from the title of the page
 * the login address leads to. It also covers a video upload with its metadata, a revoked token
 * ending the session, and sign-out. Each test signs in a separate account through SignedInAsync.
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
    [Collection("Sns")]
    public class YoutubeClientTests
    {
        /// <summary>
        /// The OAuth 2.0 out-of-band redirect: the code is not sent in a redirect but shown on the
        /// page, so the tests read it from the title.
        /// </summary>
        private const string Callback = "urn:ietf:wg:oauth:2.0:oob";
        private readonly SnsFixture fixture;
        private YoutubeArea Youtube { get { return fixture.Server.Area<YoutubeArea>(); } }

        public YoutubeClientTests(SnsFixture fixture)
        {
            this.fixture = fixture;
        }

        private YoutubeClient NewClient(string account)
        {
            return new YoutubeClient(account, SnsFixture.GoogleClientId, SnsFixture.GoogleClientSecret, "dev-key", Callback);
        }

        private async Task<YoutubeClient> SignedInAsync(string account)
        {
            var client = NewClient(account);
            Uri login = client.GetLoginUri();
            // TitleAsync loads the login page, whose title holds the code. Both the address and
            // the title go to AnalyseLoginResult.
            Assert.True(client.AnalyseLoginResult(login, await SnsFixture.TitleAsync(login)));
            return client;
        }

        [Fact]
        public async Task SignsInWithTheCodeInThePageTitle()
        {
            var client = NewClient("alice");
            Uri login = client.GetLoginUri();

            // A title with neither code nor error gives null (keep waiting). A title with an error
            // gives false, and so does a code the server never issued. None of these leave the
            // account signed in.
            Assert.Null(client.AnalyseLoginResult(login, "Sign in - Google Accounts"));
            Assert.False(client.AnalyseLoginResult(login, "Denied error=access_denied"));
            Assert.False(client.AnalyseLoginResult(login, "Success code=4/not-issued"));
            Assert.False(client.IsLogin("alice"));

            Assert.True(client.AnalyseLoginResult(login, await SnsFixture.TitleAsync(login)));
            Assert.True(await client.IsTokenTimeout());
            // Parameterless clients read only the saved token, so this shows it was stored under
            // the account name.
            Assert.True(new YoutubeClient().IsLogin("alice"));
            Assert.False(new YoutubeClient().IsLogin("bob"));
        }

        [Fact]
        public async Task UploadsAVideoWithItsEntry()
        {
            var client = await SignedInAsync("carol");
            string file = fixture.MakeFile("match.mp4", 250000);
            var done = SnsFixture.NextCompletion(client);

            // The arguments are title, description, keywords and category. The description holds
            // '<' and '&', characters special in markup, and must still arrive unchanged.
            client.PostVideoAsync(file, "Final round", "Ranked <3 & more", "fps, ranked", "Games");

            HttpSendResult result = await done;
            Assert.Equal(ResultType.Succeed, result.status);
            Assert.Equal(file, result.OnlyKey);
            var video = Youtube.Videos.Last();
            Assert.Equal("Final round", video.Title);
            Assert.Equal("Ranked <3 & more", video.Description);
            Assert.Equal("Games", video.Category);
            Assert.Equal("fps, ranked", video.Keywords);
            // The slug is the bare file name, without the temp folder.
            Assert.Equal("match.mp4", video.Slug);
            Assert.Equal(File.ReadAllBytes(file), video.Data);
        }

        [Fact]
        public async Task ARevokedRefreshTokenEndsTheSession()
        {
            var client = await SignedInAsync("dave");
            Youtube.RevokeTokens();
            var done = SnsFixture.NextCompletion(client);

            // With its tokens revoked on the server, the upload fails with UnAuthorize, and the
            // client also signs the account out.
            client.PostVideoAsync(fixture.MakeFile("revoked.mp4", 1000), "t", "d", "", "Games");

            HttpSendResult result = await done;
            Assert.Equal(ResultType.Failed, result.status);
            Assert.Equal(HttpSendErrorCode.UnAuthorize, result.nErrorCode);
            Assert.False(client.IsLogin("dave"));
        }

        [Fact]
        public async Task SigningOutForgetsTheToken()
        {
            await SignedInAsync("erin");

            // ClearYoutubeSession is static and takes no account; a fresh client afterwards finds
            // no saved token for this one.
            SNSClient.ClearYoutubeSession();

            Assert.False(new YoutubeClient().IsLogin("erin"));
        }
    }
}
