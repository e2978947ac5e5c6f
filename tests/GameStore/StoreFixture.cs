using System;
using System.Threading.Tasks;
using Ixtelin.GameStore;
using Ixtelin.Stubs.Servers;
using Ixtelin.Stubs.Servers.Store;
using Xunit;

namespace Ixtelin.Evnelia.Tests.GameStore
{
    /// <summary>
    /// One stand-in store for the store client tests; each test signs in with an account of its own.
    /// </summary>
    public class StoreFixture : IDisposable
    {
        public const string ApiVersion = "5_2";
        public const string ClientVersion = "5.2.0.100";

        public StubServer Server { get; private set; }

        public StoreArea Store { get { return Server.Area<StoreArea>(); } }

        public StoreFixture()
        {
            Server = new StubServer().Start();
        }

        /// <summary>A client of the stand-in store for the account, as the program builds one (the account in its headers).</summary>
        public GameStoreClient Client(string account, string clientVersion = ClientVersion)
        {
            return new GameStoreClient(Server.BaseAddress, ApiVersion, clientVersion, account, "token-" + account, "id-" + account);
        }

        /// <summary>A client whose account has logged in to the store.</summary>
        public async Task<GameStoreClient> LoggedInAsync(string account)
        {
            GameStoreClient client = Client(account);
            IGameStoreResponse response = await client.LoginAsync(account, "id-" + account, "token-" + account, account.Split('@')[0]);
            Assert.Equal(GameStoreResponseStatuses.Success, response.Status);
            return client;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
