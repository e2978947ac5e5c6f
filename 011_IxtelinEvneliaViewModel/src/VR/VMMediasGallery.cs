/*
 * Flattens a product's videos and screenshots into one list and picks the starting item. It
 * removes itself from the main window's modal windows when closed.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    using Ixtelin.VR;
    using Ixtelin.WPF.Library.MVVM;
    using Ixtelin.WPF.Library.MVVM.Command;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>A product's videos and screenshots shown one at a time in a modal window, starting at the chosen one.</summary>
    public class VMMediasGallery : BaseViewModel
    {
        public VMMediasGallery(Product product, object media)
        {
            if (product == null)
            {
                throw new ArgumentNullException("product");
            }
            // Null lists count as empty, and videos come before screenshots. For example, two
            // videos and three screenshots give five items, with the screenshots at indexes 2 to
            // 4.
            foreach (var item in (product.Videos ?? new List<Video>()).Cast<object>().Concat(product.Screenshots ?? new List<Screenshot>()))
            {
                _medias.Add(item);
            }
            // A media not in the list, or null, falls back to the first item, and an empty list
            // leaves it null. The field is set directly, so no change is raised.
            _selectedMedia = _medias.Contains(media) ? media : _medias.FirstOrDefault();
        }

        public const string MediasPropertyName = "Medias";
        private readonly ObservableCollection<object> _medias = new ObservableCollection<object>();
        public ObservableCollection<object> Medias
        {
            get { return _medias; }
        }

        public const string SelectedMediaPropertyName = "SelectedMedia";
        private object _selectedMedia;
        public object SelectedMedia
        {
            get
            {
                return _selectedMedia;
            }
            set
            {
                if (_selectedMedia == value)
                {
                    return;
                }
                _selectedMedia = value;
                RaisePropertyChanged(SelectedMediaPropertyName);
            }
        }

        private RelayCommand _closeCommand;
        public ICommand CloseCommand
        {
            // CloseModalWindow ignores this instance unless it was shown through ShowModalWindow.
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(() => ViewModelLocator.MainWindowVM.CloseModalWindow(this))); }
        }
    }
}
