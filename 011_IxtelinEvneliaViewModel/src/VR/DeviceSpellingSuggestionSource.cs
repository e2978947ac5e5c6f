/*
 * Supplies search suggestions for device names by asking the VR service for up to 10 matches of
 * the typed key, limited to the supported device types.
 */
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Toolkit.Controls;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class DeviceSpellingSuggestionSource : SpellingSuggestionSource<string>
    {
        public DeviceSpellingSuggestionSource()
        {  
        }

        protected override async Task<IList<string>> UpdateOverrideAsync(CancellationToken c, string key)
        {
            try
            {
                using (var client = VRService.Default.GetClient())
                {
                    return await client.GetDeviceSpellingSuggestionAsync(VRService.SupportedDeviceTypes, 10, key);
                }
            }
            catch (Exception ex)
            {
                UtilityHelper.PrintLog($"[User Devices] [Update devices spelling suggestion] failed: {ex}");
                throw ex;
            }
        }
    }
}
