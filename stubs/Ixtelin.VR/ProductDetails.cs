// Stand-in for the maker's VR store client library (Ixtelin.VR): the rest of a store product as the program reads it
// (description, media, ratings, publisher and developer), and its change notification.
using System.Collections.Generic;
using System.ComponentModel;

namespace Ixtelin.VR
{
    public partial class Product : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Description { get; set; }
        public string PublisherName { get; set; }
        public string DeveloperName { get; set; }
        public List<Video> Videos { get; set; }
        public List<Screenshot> Screenshots { get; set; }
        public List<ProductRating> Ratings { get; set; }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class Video
    {
        public string Url { get; set; }
        public string Thumbnail { get; set; }
    }

    public class Screenshot
    {
        public string Url { get; set; }
        public string Thumbnail { get; set; }
    }

    /// <summary>How many users gave the product this score (1 to 5).</summary>
    public class ProductRating
    {
        public int Score { get; set; }
        public int Count { get; set; }
    }
}
