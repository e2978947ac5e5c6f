/*
 * Carries a shareable wishlist link and an image link as plain strings. Each setter stores a new
 * value and calls RaisePropertyChanged with its name constant only when the string differs.
 */
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    public class WishlistShareInfo : ObservableObject
    {
        public const string ShareUrlPropertyName = "ShareUrl";
        private string _shareUrl;
        public const string ImageUrlPropertyName = "ImageUrl";
        private string _imageUrl;

        public string ShareUrl
        {
            get { return _shareUrl; }
            set
            {
                // Ordinal string ==; null and empty differ, so replacing either one with the other
                // notifies.
                if (_shareUrl == value)
                {
                    return;
                }

                _shareUrl = value;
                RaisePropertyChanged(ShareUrlPropertyName);
            }
        }

        public string ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                if (_imageUrl == value)
                {
                    return;
                }

                _imageUrl = value;
                RaisePropertyChanged(ImageUrlPropertyName);
            }
        }
    }
}
