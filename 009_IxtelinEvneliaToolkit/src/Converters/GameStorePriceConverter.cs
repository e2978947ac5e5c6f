/*
 * Formats a store price from up to six bound values by position. Slot 0 is not read. A
 * non-positive price shows as free. A reduced price is used when the local currency matches the
 * current currency info. Otherwise the price is multiplied by a rate, prefixed with an uppercase
 * currency code, or printed bare. All amounts use two decimals.
 */
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.GameStore;
using System;
using System.Globalization;
using System.Windows.Data;
namespace Ixtelin.Evnelia.Toolkit.Converters
{
    using Ixtelin.Evnelia.Services;
    using Ixtelin.Evnelia.Services.GameStore;
    using System;
    using System.Globalization;
    using System.Windows.Data;
    public class GameStorePriceConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The `as double?` cast yields null for a missing slot or any value that is not a
            // double, so slots can be absent without throwing.
            double? priceIncTax = values.Length > 1 ? values[1] as double? : null; //(price + tax)
            double? rate = values.Length > 2 ? values[2] as double? : null; // exchangeRates
            string currency = values.Length > 3 ? values[3] as string : null; // defaultCurrency
            double? priceReduced = values.Length > 4 ? values[4] as double? : null; //cny price reduced;
            string localCurrency = values.Length > 5 ? values[5] as string : null; //ISOCurrencySymbol;
            if (priceIncTax.HasValue)
            {
                double price = priceIncTax.Value;
                // Zero and negative prices both show as free.
                if (price <= 0)
                {
                	return UtilityHelper.GetStringResources("GameStore_Free");
                }

                //CNY
            	var cnyRegInfo = GameStoreClientEx.GetCurrentCurrencyInfo();
                string cnySymbol = UtilityHelper.GetGameStoreCurrencySymbol(cnyRegInfo);
                // The ISO symbols are compared case-insensitively. Only this branch uses slot 4,
                // and it ignores the rate.
                if (priceReduced.HasValue && localCurrency != null &&
                    localCurrency.ToLowerInvariant() == cnyRegInfo.ISOCurrencySymbol.ToLowerInvariant())
                {
                    return string.Format("{0}{1:f2}", cnySymbol, priceReduced);
                }

                if (rate.HasValue)
                {
                    // calculate can be convert to local currency
                    double _rate = rate.Value;
                    // For example, price 10 and rate 6.5 give the symbol followed by "65.00". The
                    // number follows the current culture's decimal separator because no provider
                    // is passed.
                    double priceTax = price * _rate;
                    return string.Format("{0}{1:f2}", cnySymbol, priceTax);
                }
                else if (currency != null)
                {
                	// transform into ISO symbol
                    return string.Format("{0}{1:f2}", (currency as string).ToUpperInvariant(),
                                         price);
                }
                else
                {
                    return string.Format("{0:f2}", price);
                }
            }           
            // When slot 1 holds no double, it is passed through unchanged, or null when there are
            // fewer than two values.
            return values.Length > 1 ? values[1] : null;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
