/*
 * Turns a GameSaveSyncStateDislpay value into a localized label by picking one resource key per
 * state and looking it up through UtilityHelper.GetStringResources. A null value, or any exception
 * (including a cast failure when the value is not that enum), gives an empty string. The
 * conversion is one-way, since ConvertBack throws.
 */
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Services;
using System;
using System.Globalization;
using System.Windows.Data;
namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class GameSaveSyncStateDisplayToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            string state = string.Empty;
            try
            {
                // The explicit unbox throws InvalidCastException for any other boxed type, and the
                // catch below turns that into an empty string.
                var status = (GameSaveSyncStateDislpay)value;
                if (status == GameSaveSyncStateDislpay.SyncConflic)
                {
                    state = UtilityHelper.GetStringResources("SaveGames_SyncConflict");
                }
                else if (status == GameSaveSyncStateDislpay.Synced)
                {
                    state = UtilityHelper.GetStringResources("SaveGames_Synced");
                }
                else if (status == GameSaveSyncStateDislpay.Syncing)
                {
                    state = UtilityHelper.GetStringResources("SaveGames_Syncing");
                }        
                else if (status == GameSaveSyncStateDislpay.LocationNotFound)
                {
                    state = UtilityHelper.GetStringResources("SaveGames_LocationNotFound");
                }
                else
                {
                    // Every state not tested above, including any added later to the enum, falls
                    // through to the not-synced text.
                    state = UtilityHelper.GetStringResources("SaveGames_NotSynced");
                }
                return state;
            }
            catch
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
