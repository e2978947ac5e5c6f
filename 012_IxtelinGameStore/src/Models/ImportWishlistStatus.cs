/*
 * Reports the result of a wishlist import as a numeric status code and the titles of games that
 * could not be imported, both bindable through ObservableObject. The collection starts out empty,
 * and both setters raise change notices on every assignment.
 */
using System.Collections.ObjectModel;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    public class ImportWishlistStatus : ObservableObject
    {
        /// <summary>
        /// Titles of unavailable games
        /// </summary>
        public ObservableCollection<string> UnavailableGameTittle
        {
            get { return unavailableGameTittle; }
            set
            {
                // There is no equality check, so assigning even the same collection or code raises
                // a notice every time.
                unavailableGameTittle = value;
                RaisePropertyChanged("UnavailableGameTittle");
            }
        }
        /// <summary>
        /// Begins as an empty collection, so readers can enumerate it before any import result
        /// arrives.
        /// </summary>
        ObservableCollection<string> unavailableGameTittle = new ObservableCollection<string>();

        /// <summary>
        /// Defaults to 0 until a result is assigned.
        /// </summary>
        private int statusCode;

        /// <summary>
        /// Status code of the import
        /// </summary>
        public int StatusCode
        {
            get { return statusCode; }
            set
            {
                statusCode = value;
                RaisePropertyChanged("StatusCode");
            }
        }
    }
}
