/*
 * Formats a game price as local currency text, showing a free label for zero and otherwise
 * converting by the service's current exchange rate and prefixing a currency symbol from
 * resources.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows.Data;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.VR;

#endregion Using Directives

namespace Ixtelin.Evnelia.Toolkit.Converters
{
    public class VRGamePriceToStringConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed double is accepted; an integer or null gives the literal text Error.
            if (!(value is double))
            {
                return "Error";
            }

            var price = (double)value;
            if (price.Equals(0.0))
            {
                // A missing free label yields an empty string.
                return UtilityHelper.GetStringResources("VR_Free") ?? string.Empty;
            }

            // Convert server's dollar to local dollar first.
            var vrService = VRService.Default;
            var localExchangeRate = vrService.CurrentServerToLocalExchangeRate;
            var localCurrencyName = vrService.CurrentCurrencyName;

            // The symbol key uses the upper-cased currency name, so name "eur" reads
            // VR_CurrencySymbol_EUR; a null name throws here.
            string culturalNameFormat = $"VR_CurrencySymbol_{localCurrencyName.ToUpperInvariant()}";
            var currentPriceStr = UtilityHelper.GetStringResources(culturalNameFormat) ?? string.Empty;
            // Example: price 10 at rate 6.5 gives the symbol plus "65.00 " with a trailing space;
            // the number follows the current thread culture, not the culture argument.
            return $"{currentPriceStr}{price * localExchangeRate:f2} ";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Implementation of IValueConverter
    }
}
