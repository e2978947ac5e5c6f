/*
 * Exercises TwitterClient's OAuth request-token sign-in against the fixture's server.
 * GetLoginUriAsync gets a request token and builds the authorize address. Following that address's
 * redirect gives the callback that AnalyseLoginResultAsync turns into access tokens, saved under
 * the account name. Later tests cover an app key needing percent-encoding, a refused request
 * token, text posts, reusing saved tokens, revoked tokens and picture uploads with progress. Each
 * test uses its own account so saved tokens don't leak between tests.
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
    public class TwitterClientTests
    {
        private readonly SnsFixture fixture;
        private TwitterArea Twitter { get { return fixture.Server.Area<TwitterArea>(); } }

        public TwitterClientTests(SnsFixture fixture)
        {
            this.fixture = fixture;
        }

        private async Task<TwitterClient> SignedInAsync(string account)
        {
            var client = new TwitterClient(account, SnsFixture.TwitterKey, SnsFixture.TwitterSecret);
            Uri login = await client.GetLoginUriAsync();
            Uri callback = await SnsFixture.FollowAsync(login);
            Assert.True(await client.AnalyseLoginResultAsync(callback));
            return client;
        }

        [Fact]
        public async Task SignsInWithTheVerifierOfTheCallbackAndKeepsTheTokens()
        {
            var client = new TwitterClient("alice", SnsFixture.TwitterKey, SnsFixture.TwitterSecret);
            // A fresh account has no saved tokens yet.
            Assert.False(client.IsLogin("alice"));

            Uri login = await client.GetLoginUriAsync();
            Assert.Contains("oauth/authorize?oauth_token=", login.AbsoluteUri);
            // The sign-in page itself carries no verifier: keep waiting.
            Assert.Null(await client.AnalyseLoginResultAsync(login));

            Uri callback = await SnsFixture.FollowAsync(login);
            Assert.True(await client.AnalyseLoginResultAsync(callback));

            Assert.True(await client.IsTokenTimeout());
            // These clients have different app keys, yet IsLogin still finds the saved tokens, so
            // it looks only at what is stored for the account.
            Assert.True(new TwitterClient("alice", "k", "s").IsLogin("alice"));
            Assert.False(new TwitterClient("bob", "k", "s").IsLogin("bob"));
        }

        [Fact]
        public async Task SignsInWithAnAppKeyHoldingPlusAndEqualsSigns()
        {
            // '+' and '=' must be percent-encoded wherever the key appears in the OAuth exchange.
            // Registering this key on the server makes the sign-in below pass only if the client's
            // requests with it are accepted.
            Twitter.RegisterApp("key+app=", SnsFixture.TwitterSecret);
            var client = new TwitterClient("hank", "key+app=", SnsFixture.TwitterSecret);

            Uri callback = await SnsFixture.FollowAsync(await client.GetLoginUriAsync());
            Assert.True(await client.AnalyseLoginResultAsync(callback));
        }

        [Fact]
        public async Task AFailedRequestTokenGivesNoLoginUriAndClearsTheTokens()
        {
            // Signing in first leaves saved tokens for this account, so the check at the end shows
            // they were cleared.
            await SignedInAsync("carol");
            var client = new TwitterClient("carol", "unknown-app", "secret");

            // The server doesn't know this app key, so the request-token step fails. The client
            // returns no login address and forgets the account's saved tokens too.
            Assert.Null(await client.GetLoginUriAsync());
            Assert.False(client.IsLogin("carol"));
        }

        [Fact]
        public async Task PostsTextSignedWithTheAccessToken()
        {
            var client = await SignedInAsync("dave");

            // Parentheses, tilde, percent sign and a non-ASCII letter all need care under OAuth's
            // percent-encoding. The status must reach the server unchanged.
            Assert.True(await client.PostTextAsync("Victory! (round 3) ~ 100% é"));

            var status = Twitter.Statuses.Last();
            Assert.Equal("Victory! (round 3) ~ 100% é", status.Text);
            Assert.Null(status.Media);

            // the saved tokens handed to a client of the same app, whose keys stay
            var saved = SNSTwitterProperty.Get("dave");
            var again = new TwitterClient("dave", SnsFixture.TwitterKey, SnsFixture.TwitterSecret);
            // A client of the same app given only the saved token pair can post, so the pair alone
            // is enough to sign requests.
            again.SetAccount("dave", saved.AccessToken, saved.AccessTokenSecret);
            Assert.True(await again.PostTextAsync("Again"));
        }

        [Fact]
        public async Task AnUnauthorizedPostClearsTheSavedTokens()
        {
            var client = await SignedInAsync("erin");
            Twitter.RevokeAccessTokens();

            Assert.False(await client.PostTextAsync("hello"));
            // After the server rejects the revoked tokens, the post returns false and the
            // account's saved tokens are gone.
            Assert.False(client.IsLogin("erin"));
        }

        [Fact]
        public async Task PostsAPictureFromAFileWithProgressKeyedByThePath()
        {
            var client = await SignedInAsync("frank");
            string file = fixture.MakeFile("shot.png", 100000);
            var progress = new System.Collections.Generic.List<HttpSendProgressEventArgs>();
            // The same lock guards adding in the handler and reading in the assertion, since the
            // events may be raised off the test's thread.
            client.HttpSendProgress += (s, e) => { lock (progress) progress.Add(e); };
            var done = SnsFixture.NextCompletion(client);

            client.PostPictrueAsync(file, "My best shot");

            HttpSendResult result = await done;
            Assert.Equal(ResultType.Succeed, result.status);
            Assert.Equal(file, result.OnlyKey);
            var status = Twitter.Statuses.Last();
            Assert.Equal("My best shot", status.Text);
            // MediaName may carry a folder with either separator. Turning backslashes into slashes
            // and taking the file name compares only the name.
            Assert.Equal("shot.png", Path.GetFileName(status.MediaName.Replace('\\', '/')));
            Assert.Equal(File.ReadAllBytes(file), status.Media);
            // At least one progress event must carry this file's path with a percentage above
            // zero.
            lock (progress)
                Assert.Contains(progress, p => p.OnlyKey == file && p.ProgressPercentage > 0);
        }

        [Fact]
        public async Task APictureWithAnEmptyMessageIsSentWithoutAStatus()
        {
            var client = await SignedInAsync("gina");
            string file = fixture.MakeFile("plain.png", 3000);
            var done = SnsFixture.NextCompletion(client);

            // An empty message still uploads the picture, and the server records an empty status
            // text.
            client.PostPictrueAsync(file, "");

            Assert.Equal(ResultType.Succeed, (await done).status);
            var status = Twitter.Statuses.Last();
            Assert.Equal("", status.Text);
            Assert.Equal(File.ReadAllBytes(file), status.Media);
        }
    }
}
