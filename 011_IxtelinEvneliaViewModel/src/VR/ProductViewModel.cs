/*
 * Wraps a product for display. It builds a media list of its videos followed by its screenshots,
 * an average rating rounded to one decimal, a total rating count, and a plain-text description
 * converted from HTML. These values are rebuilt by ResetProduct on construction and again on every
 * property change of the product. A command opens a modal gallery window for a chosen video or
 * screenshot.
 */
using System;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.VR;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.VR
{
    public class ProductViewModel : BaseViewModel
    {
        public const string ProductPropertyName = "Product";
        private Product _product;

        public const string MediasPropertyName = "Medias";
        /// <summary>
        /// The same collection instance is cleared and refilled on every reset, so bindings to
        /// Medias stay attached.
        /// </summary>
        private ObservableCollection<object> _medias = new ObservableCollection<object>();

        public const string RatingPropertyName = "Rating";
        private double _rating;

        public const string RatingsCountPropertyName = "RatingsCount";
        private int _ratingsCount;

        public const string DescriptionTextPropertyName = "DescriptionText";
        private string _descriptionText;

        RelayCommand<object> _showMediasGalleryPageCommand;

        public Product Product
        {
            get
            {
                return _product;
            }
        }

        public ObservableCollection<object> Medias
        {
            get
            {
                return _medias;
            }
        }

        public double Rating
        {
            get
            {
                return _rating;
            }
        }

        public int RatingsCount
        {
            get
            {
                return _ratingsCount;
            }
        }

        public string DescriptionText
        {
            get
            {
                return _descriptionText;
            }
            set
            {
                if (_descriptionText == value)
                {
                    return;
                }
                _descriptionText = value;
                RaisePropertyChanged(DescriptionTextPropertyName);
            }
        }

        public ICommand ShowMediasGalleryPageCommand
        {
            get
            {
                return _showMediasGalleryPageCommand ?? (_showMediasGalleryPageCommand = new RelayCommand<object>(ShowMediasGalleryPage, CanShowMediasGalleryPage));
            }
        }

        /// <summary>
        /// Opens the gallery as a modal window from the main window view model, passing this
        /// product and the media item that was chosen.
        /// </summary>
        public void ShowMediasGalleryPage(object media)
        {
            VMMediasGallery mediasGalleryVM = new VMMediasGallery(_product, media);
            ViewModelLocator.MainWindowVM.ShowModalWindow(mediasGalleryVM);
        }

        /// <summary>
        /// Only Video and Screenshot items enable the gallery command; any other parameter,
        /// including null, disables it.
        /// </summary>
        public bool CanShowMediasGalleryPage(object media)
        {
            return media is Video || media is Screenshot;
        }

        public ProductViewModel() : this(null)
        {
        }

        /// <summary>
        /// With a null product no handler is attached and ResetProduct returns at once, so Medias
        /// stays empty and Rating and RatingsCount stay zero.
        /// </summary>
        public ProductViewModel(Product product)
        {
            _product = product;
            if (_product != null)
                PropertyChangedEventManager.AddHandler(_product, Product_PropertyChanged, string.Empty);
            ResetProduct();
        }

        /// <summary>
        /// Derived view models can override this; it runs from the constructor and on every product
        /// property change.
        /// </summary>
        protected virtual void ResetProduct()
        {
            var game = _product;
            if (game == null)
                return;

            _medias.Clear();
            foreach (var item in game.Videos ?? new List<Video>())
            {
                _medias.Add(item);
            }
            foreach (var item in game.Screenshots ?? new List<Screenshot>())
            {
                _medias.Add(item);
            }

            var ratings = game.Ratings ?? new List<ProductRating>();
            // Example: three ratings of 5 and one of 4 give a count of 4 and a weighted sum of 19,
            // so 4.75 is formatted as "4.8" and parsed back to 4.8.
            _ratingsCount = ratings.Sum(p => p.Count);
            RaisePropertyChanged(RatingsCountPropertyName);
            // Max keeps the divisor at least 1, so a product with no ratings gets 0 instead of a
            // division by zero.
            var r = (double)ratings.Sum(p => p.Count * p.Score) / (Math.Max(1, _ratingsCount));
            _rating = double.Parse(r.ToString("f1"));
            RaisePropertyChanged(RatingPropertyName);

            // A null description becomes empty text before conversion.
            _descriptionText = UtilityHelper.ConvertHtmlToText(game.Description ?? string.Empty);
            RaisePropertyChanged(DescriptionTextPropertyName);
        }

        void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ResetProduct();
        }
    }
}
