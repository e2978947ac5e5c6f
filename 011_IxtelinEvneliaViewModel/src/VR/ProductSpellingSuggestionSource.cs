/*
 * Fetches product spelling suggestions for a key from the VR service, at most 10 per request. It
 * refuses to load while offline and logs any failure before rethrowing it, so the base
 * SpellingSuggestionSource caller gets an error rather than a list.
 */
using System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.WPF.Library;
using System.Threading;
using Ixtelin.Evnelia.Toolkit.Controls;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class ProductSpellingSuggestionSource : SpellingSuggestionSource<string>
    {
        public ProductSpellingSuggestionSource()
        { 
        }

        protected override async Task<IList<string>> UpdateOverrideAsync(CancellationToken c, string key)
        {
            if (VRViewModelHelper.CheckIsOffline())
                throw new Exception("Can not load data in offline.");//for avoid loading progress block forever

            try
            {
                // The await sits inside the using block, so the client is disposed only after the
                // request completes.
                using (var client = VRService.Default.GetClient())
                {
                    return await client.GetProductSpellingSuggestionAsync(10, key);
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown after logging, so callers still see the failure.
                UtilityHelper.PrintLog($"[VR] [Update Product spelling suggestion] failed: {ex}");
                throw ex;
            }
        }
    }
}
