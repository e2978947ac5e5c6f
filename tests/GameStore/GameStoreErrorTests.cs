/*
 * Checks how GameStoreClient turns what goes wrong into GameStoreResponseStatuses: store result
 * codes, transport failures and a second call made while one is still pending. The result-code
 * cases run against the shared StoreFixture server, using one client per account. The other cases
 * start a RawServer, an HttpListener on a free loopback port that hands every request to a
 * callback the test supplies, and point a ClientOf client at it. In the busy test, a semaphore and
 * a reset event pass signals between the server callback and the test, so the test knows the first
 * call is in flight before it makes the next one and decides when that call is answered.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Xunit;

namespace Ixtelin.Evnelia.Tests.GameStore
{
    /// <summary>
    /// How the store client maps what goes wrong: the store's result codes, transport failures, a busy client.
    /// </summary>
    public class GameStoreErrorTests : IClassFixture<StoreFixture>
    {
        /// <summary>
        /// xUnit builds one StoreFixture for the whole class and passes the same instance to every
        /// test, so tests must use accounts of their own.
        /// </summary>
        private readonly StoreFixture fixture;

        public GameStoreErrorTests(StoreFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>A loopback server answering every request with what the test hands it.</summary>
        private sealed class RawServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public string BaseAddress { get; private set; }

            public RawServer(Action<HttpListenerContext> answer)
            {
                // The address ends in a slash because HttpListener only accepts prefixes that end
                // with one.
                BaseAddress = "http://127.0.0.1:" + FreePort() + "/";
                listener.Prefixes.Add(BaseAddress);
                listener.Start();
                // Accept loop in the background: GetContext blocks until a request arrives, and
                // once Dispose closes the listener it throws and the loop returns. Each request is
                // answered on a task of its own, so a callback held on the gate does not stop
                // later requests from being accepted, and a callback that throws ends only its own
                // task.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = listener.GetContext(); }
                        catch (Exception) { return; }
                        Task.Run(() => { try { answer(context); } catch (Exception) { } });
                    }
                });
            }

            /// <summary>
            /// Sends the body as UTF-8 JSON with the given status; closing the response is what
            /// ends it, so the client gets its full answer.
            /// </summary>
            public static void Write(HttpListenerContext context, int status, string body)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }

            /// <summary>
            /// Port 0 lets the system choose a free port; the port is read and then released, so
            /// nothing is listening on it afterwards.
            /// </summary>
            public static int FreePort()
            {
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                return port;
            }

            public void Dispose()
            {
                try { listener.Close(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// Fixed account, token and id with the fixture's API and client versions, so only the raw
        /// server's answer varies between cases.
        /// </summary>
        private static GameStoreClient ClientOf(string baseAddress)
        {
            return new GameStoreClient(baseAddress, StoreFixture.ApiVersion, StoreFixture.ClientVersion, "raw@test.example", "token", "id");
        }

        [Fact]
        public async Task ResultCodesMapOntoStatuses()
        {
            IGameStoreResponse old = await fixture.Client("old@test.example", "2.9.0.0").GetNewestVersionInfoAsync();
            Assert.Equal(GameStoreResponseStatuses.ClientVersionIncompatible, old.Status);
            Assert.Contains("no longer served", old.Description);

            // This account never logs in: a login with an empty token is expected to fail, and a
            // comment from it is expected to be refused as NotReviewAccount.
            GameStoreClient stranger = fixture.Client("stranger@test.example");
            Assert.Equal(GameStoreResponseStatuses.Failed, (await stranger.LoginAsync("stranger@test.example", "id", "", "nick")).Status);
            Assert.Equal(GameStoreResponseStatuses.NotReviewAccount,
                (await stranger.AddCommentAsync(new Comment { Game = new Game { ID = 1 }, Rating = 3, Content = "x" }, "stranger@test.example")).Status);

            GameStoreClient client = await fixture.LoggedInAsync("codes@test.example");
            // A rating of 0 is expected to come back as ParameterError, with no Comment in Data.
            IGameStoreResponse<Comment> noRating = await client.AddCommentAsync(new Comment { Game = new Game { ID = 1 }, Rating = 0, Content = "x" }, "codes@test.example");
            Assert.Equal(GameStoreResponseStatuses.ParameterError, noRating.Status);
            Assert.Null(noRating.Data);

            // an answer that names no result code, and one with a code the client doesn't know
            using (var noCode = new RawServer(c => RawServer.Write(c, 200, "{\"ServerTime\":\"2020-01-01T00:00:00Z\"}")))
                Assert.Equal(GameStoreResponseStatuses.None, (await ClientOf(noCode.BaseAddress).GetServerTimeAsync()).Status);
            // Code 77 is not one the client knows, so the test expects Failed; an answer with no
            // Code at all gave None instead.
            using (var unknown = new RawServer(c => RawServer.Write(c, 200, "{\"Code\":77,\"Message\":\"odd\"}")))
                Assert.Equal(GameStoreResponseStatuses.Failed, (await ClientOf(unknown.BaseAddress).GetServerTimeAsync()).Status);
        }

        [Fact]
        public async Task TransportFailuresMapOntoStatuses()
        {
            // Nothing listens on a port that FreePort has just released, so the connection fails;
            // the test expects status Exception with the caught exception attached.
            IGameStoreResponse refused = await ClientOf("http://127.0.0.1:" + RawServer.FreePort() + "/").GetServerTimeAsync();
            Assert.Equal(GameStoreResponseStatuses.Exception, refused.Status);
            Assert.NotNull(refused.Exception);

            // The body carries Code 1, but the HTTP 500 decides the result: HttpError, with the
            // status code exposed and Data left at its default.
            using (var broken = new RawServer(c => RawServer.Write(c, 500, "{\"Code\":1}")))
            {
                IGameStoreResponse<DateTime> response = await ClientOf(broken.BaseAddress).GetServerTimeAsync();
                Assert.Equal(GameStoreResponseStatuses.HttpError, response.Status);
                Assert.Equal(HttpStatusCode.InternalServerError, response.HttpStatusCode);
                Assert.Equal(default(DateTime), response.Data);
            }
            // A 200 answer that is not JSON cannot be read, and the test expects Exception rather
            // than HttpError.
            using (var garbled = new RawServer(c => RawServer.Write(c, 200, "<html>not the store</html>")))
                Assert.Equal(GameStoreResponseStatuses.Exception, (await ClientOf(garbled.BaseAddress).GetServerTimeAsync()).Status);
        }

        [Fact]
        public async Task CallWhileBusyIsRefusedAndCancelFreesTheClient()
        {
            // The server callback releases received once per request, so the test can wait until a
            // request has arrived; gate holds back the answer until the test sets it. The
            // 30-second bound stops a callback from waiting forever if the test fails first.
            var received = new SemaphoreSlim(0);
            var gate = new ManualResetEventSlim(false);
            using (var slow = new RawServer(c =>
            {
                received.Release();
                gate.Wait(TimeSpan.FromSeconds(30));
                RawServer.Write(c, 200, "{\"Code\":1,\"ServerTime\":\"2020-01-01T00:00:00Z\"}");
            }))
            {
                GameStoreClient client = ClientOf(slow.BaseAddress);
                // Counted with Interlocked because the event may be raised on another thread.
                int idleChanges = 0;
                client.IsIdleChanged += (s, e) => Interlocked.Increment(ref idleChanges);

                Task<IGameStoreResponse<DateTime>> pending = client.GetServerTimeAsync();
                // Waits up to 10 seconds for the request to reach the server; from then on the
                // client must report that it is not idle.
                Assert.True(await received.WaitAsync(TimeSpan.FromSeconds(10)));
                Assert.False(client.IsIdle);

                // The second call is made while the first is held at the gate, and the test
                // expects Busy.
                IGameStoreResponse busy = await client.GetNewestVersionInfoAsync();
                Assert.Equal(GameStoreResponseStatuses.Busy, busy.Status);

                gate.Set();
                // Setting the gate lets the held answer through, and the first call ends with
                // Success.
                IGameStoreResponse<DateTime> done = await pending;
                Assert.Equal(GameStoreResponseStatuses.Success, done.Status);
                // The time is compared after converting to UTC, so the check does not depend on
                // the DateTimeKind the client returns.
                Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), done.Data.ToUniversalTime());
                Assert.True(client.IsIdle);
                // Two changes: to busy when the first call started and back to idle when it ended;
                // the refused Busy call adds none.
                Assert.Equal(2, idleChanges);

                // a pending call cancelled: it ends and the client takes calls again
                gate.Reset();
                // The gate was reset, so this request blocks in the server callback again.
                pending = client.GetServerTimeAsync();
                Assert.True(await received.WaitAsync(TimeSpan.FromSeconds(10)));
                // Cancelling is expected to end the pending call with OperationCanceledException
                // and leave the client idle before the server has answered.
                await client.CancelAsync();
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => pending);
                Assert.True(client.IsIdle);
                // Opening the gate releases the callback still blocked by the cancelled request.
                // The gate stays set, so the next request is answered at once.
                gate.Set();
                Assert.Equal(GameStoreResponseStatuses.Success, (await client.GetServerTimeAsync()).Status);
            }
        }
    }
}
