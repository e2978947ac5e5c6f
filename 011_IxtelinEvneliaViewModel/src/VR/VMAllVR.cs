/*
 * Backs the all-VR-products page: it builds option lists for sort order, genres, categories and
 * device filters from their enums, keeps the user's selections, and turns them into filters on an
 * AllVRProductViewModels list. Refresh is the path that copies selections into that list, treating
 * all-selected or none-selected as no filter, then resets and restarts loading and tells the view.
 * The view registers through ViewLoad and ViewUnload; while it is loaded, device selections are
 * kept in a static cache that the next instance starts from. Navigation, search and device
 * suggestion first run the offline check, and navigation and search also report to a detect
 * module.
 */
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Services;
using Ixtelin.Evnelia.Services.BigData;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.Evnelia.ViewModel.Commons;
using Ixtelin.VR;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Ixtelin.Evnelia.ViewModel.VR
{
	public class VMAllVR : BaseViewModel
	{
		/// <summary>
		/// Static, so the device selection outlives this instance and seeds the next one; it is
		/// written only while a view is loaded.
		/// </summary>
		private static IList<Device> SelectedDevicesCache = null;

		private readonly ObservableCollection<EnumViewModel> _orders = new ObservableCollection<EnumViewModel>();

		private readonly ObservableCollection<EnumViewModel> _genres = new ObservableCollection<EnumViewModel>();

		private readonly ObservableCollection<EnumViewModel> _categories = new ObservableCollection<EnumViewModel>();
		
		private readonly ObservableCollection<EnumViewModel> _deviceFilters = new ObservableCollection<EnumViewModel>();

		/// <summary>
		/// Set by ViewLoad and cleared by ViewUnload; navigation and the refresh callback need it.
		/// </summary>
		private FrameworkElement _view = null;

		private bool _isLoadView = false;

		public VMAllVR()
		{
			// Created here because SuggestVRDeviceCommand has no lazy getter, unlike the other
			// commands.
			_suggestVRDeviceCommand = new RelayCommand(SuggestVRDevice, CanSuggestVRDevice);

			VRService service = VRService.Default;
			// The list starts with no filtering: the default genre and category as one-item lists,
			// the default order, and the device filter saved on the service; ReadyToLoading comes
			// only after all of them are set.
			_productViewModels = new AllVRProductViewModels();
			_productViewModels.Genres = new List<ProductGenres> { default(ProductGenres) };
			_productViewModels.Order = default(ProductOrders);
			_productViewModels.Categories = new List<ProductCategories> { default(ProductCategories) };
			_productViewModels.DeviceFilter = service.DeviceFilter;
			_productViewModels.ReadyToLoading();
			_spellingSuggestionSource = new ProductSpellingSuggestionSource();

			IEnumerable<EnumViewModel> temp;

			foreach (var v in Enum.GetValues(typeof(ProductOrders)).Cast<ProductOrders>().OrderBy(p => (int)p).Select(p => new EnumViewModel(p)))
			{
				_orders.Add(v);
			}
			// Wraps the list's current order in a new EnumViewModel rather than taking one of the
			// _orders items.
			_selectedOrder = new EnumViewModel(_productViewModels.Order);

			// Value 0 is left out of the category and genre options because the default value is
			// what Refresh sends for no filter; every remaining value starts selected.
			temp = Enum.GetValues(typeof(ProductCategories)).Cast<ProductCategories>().Where(p => (int)p != 0).OrderBy(p => (int)p).Select(p => new EnumViewModel(p));
			foreach (var v in temp)
			{
				_categories.Add(v);
			}
			// temp is a deferred query, so ToList runs it again and _selectedCategories holds new
			// EnumViewModel objects, not the ones added to _categories; the same holds for genres
			// below.
			_selectedCategories = temp.ToList();


			temp = Enum.GetValues(typeof(ProductGenres)).Cast<ProductGenres>().Where(p => (int)p != 0).OrderBy(p => (int)p).Select(p => new EnumViewModel(p));
			foreach (var v in temp)
			{
				_genres.Add(v);
			}
			_selectedGenres = temp.ToList();

			_devices = service.AllDevices.ToList();
			// Devices start all selected unless an earlier instance cached a selection.
			_selectedDevices = SelectedDevicesCache ?? _devices.ToList();

			foreach (var v in Enum.GetValues(typeof(DeviceFilters)).Cast<DeviceFilters>().OrderBy(p => (int)p).Select(p => new EnumViewModel(p)))
			{
				_deviceFilters.Add(v);
			}
			_selectedDeviceFilter = new EnumViewModel(_productViewModels.DeviceFilter);
		}

		public AllVRProductViewModels ProductViewModels
		{
			get { return _productViewModels; }
			set
			{
				if (_productViewModels == value) { return; }
				_productViewModels = value;
				RaisePropertyChanged(ProductViewModelsPropertyName);
			}
		}
		public const string ProductViewModelsPropertyName = "ProductViewModels";
		private AllVRProductViewModels _productViewModels;


		public ObservableCollection<EnumViewModel> Orders
		{
			get { return _orders; }
		}

		public EnumViewModel SelectedOrder
		{
			get { return _selectedOrder; }
			set
			{
				if (_selectedOrder == value) { return; }
				_selectedOrder = value;
				RaisePropertyChanged(SelectedOrderPropertyName);
			}
		}
		public const string OrdersPropertyName = "Orders";
		public const string SelectedOrderPropertyName = "SelectedOrder";
		private EnumViewModel _selectedOrder = null;


		public ObservableCollection<EnumViewModel> Genres
		{
			get { return _genres; }
		}

		public IList<EnumViewModel> SelectedGenres
		{
			get { return _selectedGenres; }
			set
			{
				if (_selectedGenres == value) { return; }
				_selectedGenres = value;
				RaisePropertyChanged(SelectedGenresPropertyName);
			}
		}
		public const string GenresPropertyName = "Genres";
		public const string SelectedGenresPropertyName = "SelectedGenres";
		private IList<EnumViewModel> _selectedGenres = null;

		public ObservableCollection<EnumViewModel> Categories
		{
			get { return _categories; }
		}

		public IList<EnumViewModel> SelectedCategories
		{
			get { return _selectedCategories; }
			set
			{
				if (_selectedCategories == value) { return; }
				_selectedCategories = value;
				RaisePropertyChanged(SelectedCategoriesPropertyName);
			}
		}
		public const string CategoriesPropertyName = "Categories";
		public const string SelectedCategoriesPropertyName = "SelectedCategories";
		private IList<EnumViewModel> _selectedCategories = null;

		public List<Device> Devices
		{
			get { return _devices; }
			set
			{
				if (_devices == value) { return; }
				_devices = value;
				RaisePropertyChanged(DevicesPropertyName);
			}
		}
		public const string DevicesPropertyName = "Devices";
		private List<Device> _devices = null;

		public IList<Device> SelectedDevices
		{
			get { return _selectedDevices; }
			set
			{
				if (_selectedDevices == value) { return; }
				_selectedDevices = value;
				RaisePropertyChanged(SelectedDevicesPropertyName);

				// Only selections made while the view is loaded are cached, so values set before
				// ViewLoad do not reach the next instance.
				if (_isLoadView)
				{
					SelectedDevicesCache = value;
				}
			}
		}
		public const string SelectedDevicesPropertyName = "SelectedDevices";
		private IList<Device> _selectedDevices = null;

		public ObservableCollection<EnumViewModel> DeviceFilters
		{
			get { return _deviceFilters; }
		}

		public EnumViewModel SelectedDeviceFilter
		{
			get { return _selectedDeviceFilter; }
			set
			{
				if (_selectedDeviceFilter == value) { return; }
				_selectedDeviceFilter = value;
				RaisePropertyChanged(SelectedDeviceFilterPropertyName);

				// Saves the filter on the service so the next instance's list starts with it; a
				// null selection saves AllDevices.
				VRService.Default.DeviceFilter = _selectedDeviceFilter == null ? Ixtelin.Evnelia.Services.VR.DeviceFilters.AllDevices : (DeviceFilters)_selectedDeviceFilter.Value;
			}
		}
		public const string DeviceFiltersPropertyName = "DeviceFilters";
		public const string SelectedDeviceFilterPropertyName = "SelectedDeviceFilter";
		private EnumViewModel _selectedDeviceFilter = null;

		public ProductSpellingSuggestionSource SpellingSuggestionSource
		{
			get
			{
				return _spellingSuggestionSource;
			}
		}

		public const string SpellingSuggestionSourcePropertyName = "SpellingSuggestionSource";
		private ProductSpellingSuggestionSource _spellingSuggestionSource;

		public string SearchKey
		{
			get { return _searchKey; }
			set
			{
				if (_searchKey == value) { return; }
				_searchKey = value;
				RaisePropertyChanged(SearchKeyPropertyName);
			}
		}
		public const string SearchKeyPropertyName = "SearchKey";
		private string _searchKey = null;


		public ICommand ShowProductDetailPageCommand
		{
			get { return _showGameDetailPageCommand ?? (_showGameDetailPageCommand = new RelayCommand<Product>(ShowProductDetailPage, CanShowProductDetailPage)); }
		}
		private RelayCommand<Product> _showGameDetailPageCommand = null;

		public void ShowProductDetailPage(Product product)
		{
			// Stops when the offline check returns true.
			if (VRViewModelHelper.ShowOfflineMessage())
			{
				return;
			}
			// Navigation needs a loaded view as the command target; the report below runs even
			// without one.
			if (_view != null)
			{
				NavigationCommands.GoToPage.Execute(new VMProductDetails(product), _view);
			}

			try
			{
				// A failure of the report is only logged, so it never blocks navigation.
				IVRDetectModule module = DCSService.GetDetectModule<IVRDetectModule>();
				if (module !=  null && product != null)
				{
					module.VRGoToDetail(product);
				}
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[VR] VMAllVR ShowProductDetailPage collect bigdata failed.\r\n{0}", ex), null, true);
			}
		}

		public bool CanShowProductDetailPage(Product product)
		{
			return product != null;
		}

		private RelayCommand _searchCommand = null;
		public ICommand SearchCommand
		{
			get { return _searchCommand ?? (_searchCommand = new RelayCommand(Search, CanSearch)); }
		}

		private void Search()
		{
			if (VRViewModelHelper.ShowOfflineMessage())
			{
				return;
			}

			// The list is refreshed with the current key first; only a non-empty key is reported.
			Refresh();
			try
			{
				IVRDetectModule module = DCSService.GetDetectModule<IVRDetectModule>();
				if (module != null && !string.IsNullOrEmpty(_searchKey))
				{
					module.Search(_searchKey);
				}
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[VMAllVR] Search collect bigdata failed.\r\n{0}", ex), null, true);
			}
		}

		private bool CanSearch()
		{
			return true;
		}

		private RelayCommand _clearSearchKeyCommand;

		public ICommand ClearSearchKeyCommand
		{
			get { return _clearSearchKeyCommand ?? (_clearSearchKeyCommand = new RelayCommand(ClearSearchKey)); }
		}

		private void ClearSearchKey()
		{
			// Reloads only when the list's key differs from _searchKey. Example: the list holds
			// "abc" and _searchKey is now null, so it refreshes; if both are null, nothing
			// happens.
			if (_productViewModels.Key == _searchKey)
			{
				return;
			}
			Refresh();
		}


		private RelayCommand _refreshCommand = null;
		public ICommand RefreshCommand
		{
			get { return _refreshCommand ?? (_refreshCommand = new RelayCommand(Refresh, CanRefresh)); }
		}

		private void Refresh()
		{
			_productViewModels.Key = _searchKey;
			// Refresh needs _selectedOrder and _selectedDeviceFilter to be non-null, because it
			// casts their Value back to the enums.
			_productViewModels.Order = (ProductOrders)_selectedOrder.Value;
			_productViewModels.DeviceFilter = (DeviceFilters)_selectedDeviceFilter.Value;

			var selectedGenres = _selectedGenres;
			// Null, empty or all-selected genres send the default genre, meaning no filter; for
			// example, 3 of 8 genres send just those 3 values.
			if (selectedGenres == null || selectedGenres.Count == _genres.Count || selectedGenres.Count == 0)
			{
				_productViewModels.Genres = new List<ProductGenres> { default(ProductGenres) };
			}
			else
			{
				_productViewModels.Genres = selectedGenres.Select(p => p.Value).Cast<ProductGenres>().ToList();
			}

			var selectedCategories = _selectedCategories;
			if (selectedCategories == null || selectedCategories.Count == _categories.Count || selectedCategories.Count == 0)
			{
				_productViewModels.Categories = new List<ProductCategories> { default(ProductCategories) };
			}
			else
			{
				_productViewModels.Categories = selectedCategories.Select(p => p.Value).Cast<ProductCategories>().ToList();
			}

			var selectedDevices = _selectedDevices;
			// No restriction is sent as an empty list; with MyDevices, AllVRProductViewModels then
			// uses every one of the user's devices.
			if (selectedDevices == null || selectedDevices.Count == _devices.Count || selectedDevices.Count == 0)
			{
				_productViewModels.Devices = new List<Device>();
			}
			else
			{
				_productViewModels.Devices = selectedDevices.ToList();
			}

			// Reset comes after every filter is set, so the next load uses them all; OnReset also
			// stops a load still in flight from moving the new offset.
			_productViewModels.Reset();
			_productViewModels.ReadyToLoading();

			// The view is told only if it implements IAllVRView.
			IAllVRView view = _view as IAllVRView;
			if (view != null)
			{
				view.OnRefresh();
			}
		}

		private bool CanRefresh()
		{
			return true;
		}

		private RelayCommand _suggestVRDeviceCommand = null;
		public ICommand SuggestVRDeviceCommand
		{
			get { return _suggestVRDeviceCommand; }
		}

		private void SuggestVRDevice()
		{
			if (VRViewModelHelper.ShowOfflineMessage())
			{
				return;
			}

			// The feedback dialog opens as a modal window of the main window.
			var vm = new VMDeviceFeedback();
			ViewModelLocator.MainWindowVM.ShowModalWindow(vm);
		}

		private bool CanSuggestVRDevice()
		{
			return true;
		}

		/// <summary>
		/// Holds the view for navigation and turns on caching of device selections until
		/// ViewUnload.
		/// </summary>
		public void ViewLoad(FrameworkElement view)
		{
			_view = view;
			_isLoadView = true;
		}

		public void ViewUnload()
		{
			_view = null;
			_isLoadView = false;
		}
	}
}
