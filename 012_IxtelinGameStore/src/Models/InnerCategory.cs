/*
 * Holds one category record in its raw shape and maps it to the Category model through ToCategory.
 * The values are kept as plain fields with plain accessors, with no notifications, so nothing
 * happens until ToCategory is called. During mapping the field names change, the integer
 * visibility flag becomes a bool, and the language map is copied.
 */
using System.Collections.Generic;

namespace Ixtelin.GameStore.Models
{
    internal class InnerCategory
    {
        public int CategoryId
        {
            get
            {
                return _categoryId;
            }

            set
            {
                _categoryId = value;
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
            }
        }

        public string Name {
            get {
                return _name;
            }

            set {
                _name = value;
            }
        }

        /// <summary>
        /// Maps keys to strings; it may stay null when the record carries no languages.
        /// </summary>
        public Dictionary<string, string> Language
        {
            get
            {
                return _language;
            }

            set
            {
                _language = value;
            }
        }

        public string Image
        {
            get
            {
                return _image;
            }

            set
            {
                _image = value;
            }
        }

        public string SourceUrl
        {
            get
            {
                return _sourceUrl;
            }

            set
            {
                _sourceUrl = value;
            }
        }

        /// <summary>
        /// Integer flag whose only meaning, judged by ToCategory, is that 1 makes the category
        /// visible.
        /// </summary>
        public int IsShow
        {
            get
            {
                return _isShow;
            }

            set
            {
                _isShow = value;
            }
        }

        /// <summary>
        /// Builds a new Category on every call, with Image becoming CoverUrl and the numeric flag
        /// becoming IsVisible.
        /// </summary>
        public Category ToCategory()
        {
            // IsVisible is true only when _isShow is exactly 1; for example 0 and 2 both give
            // false.
            var category = new Category
            {
                ID = _categoryId,
                Title = _title,
                Name = _name,
                CoverUrl = _image,
                SourceUrl = _sourceUrl,
                IsVisible = _isShow == 1
            };

            // A null map leaves Languages at whatever Category starts with; otherwise a new
            // dictionary is built, so later edits to either map do not affect the other.
            if (_language != null)
            {
                category.Languages = new Dictionary<string, string>(_language);
            }

            return category;
        }

        private int _categoryId;
        private string _title;
        private string _name;
        private Dictionary<string, string> _language;
        private string _image;
        private string _sourceUrl;
        private int _isShow;
    }
}
