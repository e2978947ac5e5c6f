using System;
using System.Collections.Generic;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// A bundle sold by Humble Bundle: its tiers of games.
    /// </summary>
    public class HumbleBundle : ObservableObject
    {
        private int _id;
        public int ID { get { return _id; } set { Set(ref _id, value); } }

        private string _title;
        public string Title { get { return _title; } set { Set(ref _title, value); } }

        private string _description;
        public string Description { get { return _description; } set { Set(ref _description, value); } }

        private List<HumbleBundleItem> _items = new List<HumbleBundleItem>();
        public List<HumbleBundleItem> Items { get { return _items; } set { Set(ref _items, value); } }
    }

    /// <summary>
    /// The cover of one game of a bundle tier.
    /// </summary>
    public class HumbleBundleGameCover : ObservableObject
    {
        private int _gameID;
        public int GameID { get { return _gameID; } set { Set(ref _gameID, value); } }

        private Uri _url;
        public Uri Url { get { return _url; } set { Set(ref _url, value); } }
    }
}
