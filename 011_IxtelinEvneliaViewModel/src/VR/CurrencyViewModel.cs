/*
 * Exposes a currency code together with its localized long name (Text) and symbol, which are
 * looked up from string resources. The code is upper-cased when the view model is constructed.
 * Text and Symbol are refreshed again whenever a language-change message arrives through the
 * default Messenger. Setting Currency later only raises its own notification: Text and Symbol keep
 * their old values until the next language change.
 */
using System;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.VR.Commons;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class CurrencyViewModel : ObservableObject
    {
        public const string TextPropertyName = "Text";
        private string _text;

        public const string SymbolPropertyName = "Symbol";
        private string _symbol;

        public const string CurrencyPropertyName = "Currency";
        private string _currency;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (_text == value)
                {
                    return;
                }
                _text = value;
                RaisePropertyChanged(TextPropertyName);
            }
        }

        public string Symbol
        {
            get
            {
                return _symbol;
            }
            set
            {
                if (_symbol == value)
                {
                    return;
                }
                _symbol = value;
                RaisePropertyChanged(SymbolPropertyName);
            }
        }

        public string Currency
        {
            get
            {
                return _currency;
            }
            set
            {
                if (_currency == value)
                {
                    return;
                }
                _currency = value;
                RaisePropertyChanged(CurrencyPropertyName);
            }
        }

        public CurrencyViewModel(string currency)
        {
            // The code must not be null here, since ToUpperInvariant is called on it directly; for
            // example, "usd" is stored as "USD".
            _currency = currency.ToUpperInvariant();
            RefreshTextProperty();

            Messenger.Default.Register<NotificationMessage<LanguageType>>(this, OnLanguageChanged);
        }

        private void OnLanguageChanged(NotificationMessage<LanguageType> msg)
        {
            RefreshTextProperty();
        }

        /// <summary>
        /// Builds resource keys from the code, for example "USD" gives "VR_CurrencyLongName_USD"
        /// and "VR_CurrencySymbol_USD". A missing resource becomes an empty string rather than
        /// null.
        /// </summary>
        private void RefreshTextProperty()
        {
            // The null branch can only be reached after Currency has been set to null and a
            // language change has followed.
            if (_currency == null)
            {
                Text = string.Empty;
                Symbol = string.Empty;
                return;
            }

            var stringKey = string.Format("VR_CurrencyLongName_{0}", _currency.ToUpperInvariant());
            Text = UtilityHelper.GetStringResources(stringKey) ?? string.Empty;

            var stringKeySymbol = string.Format("VR_CurrencySymbol_{0}", _currency.ToUpperInvariant());
            Symbol = UtilityHelper.GetStringResources(stringKeySymbol) ?? string.Empty;
        }
    }
}
