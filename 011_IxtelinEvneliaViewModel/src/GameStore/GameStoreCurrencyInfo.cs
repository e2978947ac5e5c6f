/*
 * Holds the game store's exchange rate, region and currency as bindable properties. They are first
 * read from GameStoreClientEx's static state. All three are re-read together whenever the
 * messenger delivers the exchange-rate-changed token. The region and currency setters skip equal
 * values and raise changing before the assignment and changed after it; the rate setter always
 * raises changed.
 */
using System.Globalization;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    using Ixtelin.Evnelia.Services.GameStore;
    using Ixtelin.WPF.Library;
    using Ixtelin.WPF.Library.MVVM.Messaging;

    public class GameStoreCurrencyInfo : ObservableObject
    {
        public const string ExchangeRatePropertyName = "ExchangeRate";
        /// <summary>
        /// The field initializer reads the static rate at construction, so each instance starts
        /// with the rate current at that moment.
        /// </summary>
        private double _exchangeRate = GameStoreClientEx.CurrentExchangeRate;

        public double ExchangeRate
        {
            get { return _exchangeRate; }
            set
            {
                _exchangeRate = value;
                RaisePropertyChanged(ExchangeRatePropertyName);
            }
        }

        public const string CurrentRegionInfoPropertyName = "CurrentRegionInfo";

        private RegionInfo currentRegionInfo = null;

        public RegionInfo CurrentRegionInfo
        {
            get { return currentRegionInfo; }
            set
            {
                if (currentRegionInfo == value)
                {
                    return;
                }

                // Raising changing first lets listeners read the old region before it is replaced.
                RaisePropertyChanging(CurrentRegionInfoPropertyName);
                currentRegionInfo = value;
                RaisePropertyChanged(CurrentRegionInfoPropertyName);
            }
        }

        public const string CurrentCurrencyInfoPropertyName = "CurrentCurrencyInfo";

        private RegionInfo currentCurrencyInfo = null;

        public RegionInfo CurrentCurrencyInfo
        {
            get { return currentCurrencyInfo; }
            set
            {
                if (currentCurrencyInfo == value)
                {
                    return;
                }
                RaisePropertyChanging(CurrentCurrencyInfoPropertyName);
                currentCurrencyInfo = value;
                RaisePropertyChanged(CurrentCurrencyInfoPropertyName);
            }
        }

        public GameStoreCurrencyInfo()
        {
            CurrentRegionInfo = GameStoreClientEx.GetCurrentRegionInfo();
            CurrentCurrencyInfo = GameStoreClientEx.GetCurrentCurrencyInfo();

            // Registers this instance with the default messenger under the token; the handler
            // ignores the payload and reads all three values again.
            Messenger.Default.Register<object>(this, "GameStoreClientExExchangeRateChanged", OnExchangeRateChanged);
        }

        private void OnExchangeRateChanged(object args)
        {
            // The rate is raised on every message even if it did not change, whereas equal region
            // or currency values raise nothing.
            this.ExchangeRate = GameStoreClientEx.CurrentExchangeRate;
            this.CurrentRegionInfo = GameStoreClientEx.GetCurrentRegionInfo();
            this.CurrentCurrencyInfo = GameStoreClientEx.GetCurrentCurrencyInfo();
        }
    }
}
