/*
 * Holds a user's report on a deal as a bindable object: the account, the reported price and a
 * source address string. DealID links the report to a Deal by number, not by object reference.
 */
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// A user's report of the price a deal really has.
    /// </summary>
    public class DealSource : ObservableObject
    {
        private string _userAccount;
        public string UserAccount { get { return _userAccount; } set { Set(ref _userAccount, value); } }

        private int _dealID;
        public int DealID { get { return _dealID; } set { Set(ref _dealID, value); } }

        private double _price;
        public double Price { get { return _price; } set { Set(ref _price, value); } }

        private string _sourceUrl;
        public string SourceUrl { get { return _sourceUrl; } set { Set(ref _sourceUrl, value); } }
    }
}
