/*
 * Supplies spelling suggestions for game searches by asking the game store client for search tips
 * on the typed key. The client is built once per instance from the locator's account service. A
 * null Data array becomes an empty list. Failures are logged and then rethrown to the caller.
 */
using System;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    using System.Threading;
    using System.Threading.Tasks;
    using Ixtelin.GameStore;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.GameStore;
    using Ixtelin.Evnelia.Toolkit.Controls;

    public class GameSpellingSuggestionSource : SpellingSuggestionSource<string>
    {
        private IGameStoreClientEx _client;

        public GameSpellingSuggestionSource() : base()
        {
            _client = new GameStoreClientEx(ServiceLocator.AccountService);
        }

        protected override async Task<System.Collections.Generic.IList<string>> UpdateOverrideAsync(CancellationToken c, string key)
        {
            try
            {
                var r = await _client.GetSearchTipsAsync(key);
                return new List<string>(r.Data ?? new string[0]);
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("[GameStore] [Update Game spelling suggestion] failed: {0}", e));
                throw e;
            }
        }
    }
}
