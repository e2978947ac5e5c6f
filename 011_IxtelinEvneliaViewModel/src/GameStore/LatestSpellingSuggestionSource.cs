/*
 * Fetches search tips for a typed key from the game store client and returns them to the
 * SpellingSuggestionSource base as a list. A non-success status becomes an exception, which is
 * logged and rethrown so the caller sees the failure.
 */
using Ixtelin.GameStore;
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using Ixtelin.Evnelia.Toolkit.Controls;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class LatestSpellingSuggestionSource : SpellingSuggestionSource<string>
    {
        private IGameStoreClientEx _client;

        public LatestSpellingSuggestionSource()
        {
            _client = new GameStoreClientEx(ServiceLocator.AccountService);
        }

        protected override async Task<IList<string>> UpdateOverrideAsync(CancellationToken c, string key)
        {
            try
            {
                IGameStoreResponse<IEnumerable<string>> response = await _client.GetSearchTipsAsync(key);
                if (response.Status != GameStoreResponseStatuses.Success)
                    throw new Exception(string.Format("[GetSearchTipsAsync] failed, status: [{0}]", response.Status));

                // Copying into a new list gives an IList result, and that list is empty when the
                // server sent no data.
                var tips = new List<string>();
                if (response.Data != null)
                {
                    foreach (string tip in response.Data)
                        tips.Add(tip);
                }

                return tips;
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog(string.Format("[Deals] [Update Game spelling suggestion] failed: {0}", ex));
                throw ex;
            }
        }
    }
}
