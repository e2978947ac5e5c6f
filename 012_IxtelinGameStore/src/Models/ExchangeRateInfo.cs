/*
 * Observable model pairing a currency string with a collection of rate items; setters skip
 * unchanged values and otherwise raise a notification named by a public constant.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models {
  [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
  public class ExchangeRateInfo : ObservableObject {
    public const string CurrencyPropertyName = "Currency";
    private string _currency;
    public string Currency {
      get {
        return _currency;
      }
      set {
        if (_currency == value) {
          return;
        }

        _currency = value;
        RaisePropertyChanged(CurrencyPropertyName);
      }
    }

    public const string RatesPropertyName = "Rates";
    private ObservableCollection<ExchangeRateItem> _rates;
    public ObservableCollection<ExchangeRateItem> Rates {
      get {
        return _rates;
      }
      set {
        // Reference check: replacing the collection notifies here, while items added or removed
        // inside it are reported by the ObservableCollection's own events, not through this
        // property.
        if (_rates == value) {
          return;
        }

        _rates = value;
        RaisePropertyChanged(RatesPropertyName);
      }
    }
  }
}
