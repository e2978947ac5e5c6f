using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// The rate of one currency against the currency of an ExchangeRateInfo.
    /// </summary>
    public class ExchangeRateItem : ObservableObject
    {
        private string _currency;
        public string Currency { get { return _currency; } set { Set(ref _currency, value); } }

        private double _rate;
        public double Rate { get { return _rate; } set { Set(ref _rate, value); } }
    }
}
