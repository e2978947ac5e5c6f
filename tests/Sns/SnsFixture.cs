using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Ixtelin.SNS;
using Ixtelin.Stubs.Servers;
using Ixtelin.Stubs.Servers.Sns;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Sns
{
    /// <summary>
    /// One stand-in server for the social-network tests; the clients' addresses point at it and their
    /// token files at a temp folder.
    /// </summary>
    public class SnsFixture : IDisposable
    {
        public const string TwitterKey = "twitter-key";
        public const string TwitterSecret = "twitter-secret";
        public const string FacebookAppId = "facebook-app";
        public const string FacebookCallback = "https://www.facebook.com/connect/login_success.html";
        public const string GoogleClientId = "google-client";
        public const string GoogleClientSecret = "google-secret";

        public StubServer Server { get; private set; }
        public string Folder { get; private set; }

        public SnsFixture()
        {
            Server = new StubServer().Start();
            Server.Area<TwitterArea>().RegisterApp(TwitterKey, TwitterSecret);
            Server.Area<FacebookArea>().RegisterApp(FacebookAppId);
            Server.Area<YoutubeArea>().RegisterClient(GoogleClientId, GoogleClientSecret);

            var settings = (ApplicationSettingsBase)typeof(SNSClient).Assembly.GetType("Ixtelin.SNS.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["TwitterBaseAddress"] = Server.BaseAddress + "twitter/";
            settings["FacebookBaseAddress"] = Server.BaseAddress + "facebook/www/";
            settings["FacebookGraphBaseAddress"] = Server.BaseAddress + "facebook/graph/";
            settings["GoogleAccountsBaseAddress"] = Server.BaseAddress + "youtube/accounts/";
            settings["YoutubeUploadBaseAddress"] = Server.BaseAddress + "youtube/uploads/";

            Folder = Path.Combine(Path.GetTempPath(), "sns-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            SNSTwitterProperty.TwitterTokenPath = Path.Combine(Folder, "Twitter.xml");
            SNSFacebookProperty.FacebookTokenPath = Path.Combine(Folder, "Facebook.xml");
            // The YouTube token lives in the user's settings, which outlast a run.
            SNSClient.ClearYoutubeSession();
        }

        /// <summary>A file of the given size with varied bytes (none a line break at the end).</summary>
        public string MakeFile(string name, int size)
        {
            string path = Path.Combine(Folder, name);
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7 % 251 + 1)).ToArray());
            return path;
        }

        /// <summary>What a browser is sent on to from address: the Location of its redirect.</summary>
        public static async Task<Uri> FollowAsync(Uri address)
        {
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            using (var response = await client.GetAsync(address))
                return response.Headers.Location;
        }

        /// <summary>The title of the page at address.</summary>
        public static async Task<string> TitleAsync(Uri address)
        {
            using (var client = new HttpClient())
                return Regex.Match(await client.GetStringAsync(address), "<title>(.*)</title>").Groups[1].Value;
        }

        /// <summary>Waits for the client's next completion event.</summary>
        public static Task<HttpSendResult> NextCompletion(SNSClient client)
        {
            var done = new TaskCompletionSource<HttpSendResult>();
            client.HttpSendComplete += (s, e) => done.TrySetResult(e);
            return Task.WhenAny(done.Task, Task.Delay(30000)).ContinueWith(t =>
            {
                Assert.True(done.Task.IsCompleted, "no completion event");
                return done.Task.Result;
            });
        }

        public void Dispose()
        {
            SNSClient.ClearYoutubeSession();
            Server.Dispose();
            try { Directory.Delete(Folder, true); } catch (Exception) { }
        }
    }

    [CollectionDefinition("Sns")]
    public class SnsCollection : ICollectionFixture<SnsFixture>
    {
    }
}
