/*
 * Carries a base currency and a list of rates, and converts them into ExchangeRateInfo with a
 * collection that is never null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixtelin.GameStore.Helpers;

namespace Ixtelin.GameStore.Models
{
    public class InnerExchangeRateInfo 
    {
        public string Currency { get; set; }

        public List<ExchangeRateItem> ExchangeRateList { get; set; }

        public ExchangeRateInfo ToExchangeRateInfo() 
        {
            ExchangeRateInfo e = new ExchangeRateInfo();

            e.Currency = Currency;

            // A missing list gives an empty collection; otherwise the same rate items are placed
            // into a new collection.
            if(ExchangeRateList == null)
            {
                e.Rates = new ObservableCollection<ExchangeRateItem>();
            } 
            else 
            {
                e.Rates = new ObservableCollection<ExchangeRateItem>(ExchangeRateList);
            }

            return e;
        }
    }
}
