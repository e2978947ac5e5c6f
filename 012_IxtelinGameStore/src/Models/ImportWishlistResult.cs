using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// Represents import wishlist result info
    /// </summary>
    public class ImportWishlistResult : ObservableObject
    {
        /// <summary>
        /// The collection of ImportWishList items.
        /// </summary>     
        public ObservableCollection<ImportWishlistResultItem> Items
        {
            get { return items; }
            set { items = value; }
        }
        ObservableCollection<ImportWishlistResultItem> items = new ObservableCollection<ImportWishlistResultItem>();
    }

    /// <summary>
    /// Represents import wishlist result item info
    /// </summary>
    public class ImportWishlistResultItem
    {
        /// <summary>
        /// The Distributor of connect account.
        /// </summary>
        public string Distributor { get; set; }

        /// <summary>
        /// The Title of this item.
        /// </summary>
        public List<string> Title { get; set; }

        /// <summary>
        /// The Status of this item.
        /// </summary>
        public int Status { get; set; }
    }
}
