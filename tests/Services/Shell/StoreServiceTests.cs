/*
 * Runs the store client end to end against the test server that ShellFixture holds. Each test that
 * expects success creates a fresh account, signs it in through AccountService and builds a
 * GameStoreClientEx over that service. It then checks the store login and the featured-games list.
 * The server's StoreArea is queried to confirm that the login really reached it, and the last test
 * checks that both calls fail when nobody is signed in.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Services.SSO;
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Storage;
using Ixtelin.Stubs.Servers.Store;
using Xunit;

namespace Ixtelin.Evnelia.Tests.Services.Shell
{
    /// <summary>
    /// Sharing the "Shell" collection name makes xUnit run these tests one after another with the
    /// other Shell classes, which matters because MainStorage and the store region are process-wide
    /// statics.
    /// </summary>
    [Collection("Shell")]
    public class StoreServiceTests : IClassFixture<ShellFixture>
    {
        private readonly ShellFixture fixture;

        public StoreServiceTests(ShellFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance for every test, so this runs before each one and clears
            // any user another test left signed in; the failure test relies on it.
            MainStorage.Instance.Logout();
        }

        // G1: the signed-in user logs in to the store and lists its games
        [Fact]
        public async Task SignedInUserLogsInToTheStoreAndListsItsGames()
        {
            var accounts = new AccountService();
            string account = ShellFixture.NewAccount();
            await accounts.CreateNewAccountAsync(account, "password-1");
            await accounts.LoginAsync(account, "password-1", false);
            var store = new GameStoreClientEx(accounts);

            IGameStoreResponse<LoginResult> login = await store.LoginAsync();
            IGameStoreResponse<IEnumerable<FeatureGame>> games = await store.GetFeatureGamesAsync();

            // The message carries the status, description and HTTP code, so a failed login shows
            // why instead of just "false".
            Assert.True(login.Status == GameStoreResponseStatuses.Success, login.Status + ": " + login.Description + " " + login.HttpStatusCode);
            // A record of the account in the server's StoreArea shows the login request carried
            // the signed-in account.
            Assert.NotNull(fixture.Server.Area<StoreArea>().FindUser(account));
            Assert.Equal(GameStoreResponseStatuses.Success, games.Status);
            Assert.NotEmpty(games.Data);
        }

        // G1: the region's server is the stand-in too (a host given as an IP address takes no region prefix)
        [Fact]
        public async Task ANonUSRegionIsAnsweredByTheStandInStore()
        {
            var accounts = new AccountService();
            string account = ShellFixture.NewAccount();
            await accounts.CreateNewAccountAsync(account, "password-1");
            await accounts.LoginAsync(account, "password-1", false);
            try
            {
                // The region is static, so it also affects every client created later; the finally
                // block puts back "US" even when an assert throws.
                GameStoreClientEx.SetCurrentRegionInfo("GB");
                IGameStoreResponse<IEnumerable<FeatureGame>> games = await new GameStoreClientEx(accounts).GetFeatureGamesAsync();

                Assert.True(games.Status == GameStoreResponseStatuses.Success, games.Status + ": " + games.Description);
                Assert.NotEmpty(games.Data);
            }
            finally
            {
                GameStoreClientEx.SetCurrentRegionInfo("US");
            }
        }

        [Fact]
        public async Task WithoutASignedInUserTheStoreLoginAndListsFail()
        {
            // No login happens here, and the constructor logged out, so the client has no current
            // user.
            var store = new GameStoreClientEx(new AccountService());

            Assert.Equal(GameStoreResponseStatuses.Failed, (await store.LoginAsync()).Status);
            IGameStoreResponse<IEnumerable<FeatureGame>> games = await store.GetFeatureGamesAsync();
            Assert.Equal(GameStoreResponseStatuses.Failed, games.Status);
            // On failure the list response carries no data at all, rather than an empty list.
            Assert.Null(games.Data);
        }
    }
}
