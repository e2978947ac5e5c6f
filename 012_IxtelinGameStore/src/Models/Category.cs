/*
 * Holds one front-page category row as a bindable object: a numeric ID, a display title, a name,
 * cover and source addresses as strings, a visibility flag and a string-to-string Languages
 * dictionary. Each property writes its backing field through the ObservableObject Set helper.
 */
using System.Collections.Generic;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    /// <summary>
    /// A category of games shown as a row of the store's front page.
    /// </summary>
    public class Category : ObservableObject
    {
        private int _id;
        public int ID { get { return _id; } set { Set(ref _id, value); } }

        private string _title;
        public string Title { get { return _title; } set { Set(ref _title, value); } }

        private string _name;
        public string Name { get { return _name; } set { Set(ref _name, value); } }

        private string _coverUrl;
        public string CoverUrl { get { return _coverUrl; } set { Set(ref _coverUrl, value); } }

        private string _sourceUrl;
        public string SourceUrl { get { return _sourceUrl; } set { Set(ref _sourceUrl, value); } }

        private bool _isVisible;
        public bool IsVisible { get { return _isVisible; } set { Set(ref _isVisible, value); } }

        /// <summary>
        /// Languages starts null and nothing here creates it, so readers must check before indexing
        /// into it.
        /// </summary>
        private Dictionary<string, string> _languages;
        public Dictionary<string, string> Languages { get { return _languages; } set { Set(ref _languages, value); } }
    }
}
