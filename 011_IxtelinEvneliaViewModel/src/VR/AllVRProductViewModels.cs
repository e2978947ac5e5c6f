/*
 * Pages VR products from the VR service into an incrementally loaded list of ProductViewModel
 * items, filtered by the Order, Genres, Categories, Devices, DeviceFilter and Key properties. Each
 * load sends the current offset and filters to a client from VRService.Default, drops products
 * already in the list, and moves the offset forward by the number of products the server returned.
 * OnReset rewinds the offset and bumps a reset counter, so a load still in flight when the filters
 * change cannot move the new query's offset. VMAllVR sets the filter properties, then calls Reset
 * and ReadyToLoading.
 */
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Evnelia.Services.VR;
using Ixtelin.VR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Services;

namespace Ixtelin.Evnelia.ViewModel.VR
{
	public class AllVRProductViewModels : IncrementalLoadingSource<ProductViewModel>
	{
		public ProductOrders Order
		{
			get
			{
				return _order;
			}
			set
			{
				if (_order == value)
				{
					return;
				}
				_order = value;
				NotifyOfPropertyChange(OrderPropertyName);
			}
		}
		public const string OrderPropertyName = "Order";
		private ProductOrders _order;

		public IList<ProductGenres> Genres
		{
			get
			{
				return _genres;
			}
			set
			{
				if (_genres == value)
				{
					return;
				}
				_genres = value;
				NotifyOfPropertyChange(GenresPropertyName);
			}
		}
		public const string GenresPropertyName = "Genres";
		/// <summary>
		/// Starts as a one-item list holding the enum's default value, which is the same list
		/// VMAllVR sends when all genres or none are selected.
		/// </summary>
		private IList<ProductGenres> _genres = new List<ProductGenres> { default(ProductGenres) };

		public IList<ProductCategories> Categories
		{
			get
			{
				return _categories;
			}
			set
			{
				if (_categories == value)
				{
					return;
				}
				_categories = value;
				NotifyOfPropertyChange(CategoriesPropertyName);
			}
		}
		public const string CategoriesPropertyName = "Categories";
		private IList<ProductCategories> _categories;

		public IList<Device> Devices
		{
			get
			{
				return _devices;
			}
			set
			{
				if (_devices == value)
				{
					return;
				}
				_devices = value;
				NotifyOfPropertyChange(DevicesPropertyName);
			}
		}
		public const string DevicesPropertyName = "Devices";
		private IList<Device> _devices;

		public DeviceFilters DeviceFilter
		{
			get
			{
				return _deviceFilter;
			}
			set
			{
				if (_deviceFilter == value)
				{
					return;
				}
				_deviceFilter = value;
				NotifyOfPropertyChange(DeviceFilterPropertyName);
			}
		}
		public const string DeviceFilterPropertyName = "DeviceFilter";
		private DeviceFilters _deviceFilter;

		public string Key
		{
			get
			{
				return _key;
			}
			set
			{
				if (_key == value)
				{
					return;
				}
				_key = value;
				NotifyOfPropertyChange(KeyPropertyName);
			}
		}
		public const string KeyPropertyName = "Key";
		private string _key;

		/// <summary>
		/// Paging state: _hasMoreItems is what HasMoreItemsOverride reports, _offset is the next
		/// server offset, and _resetCount counts resets so a load can tell whether the query
		/// changed under it.
		/// </summary>
		private bool _hasMoreItems = true;
		private int _offset;
		private int _resetCount;

		public AllVRProductViewModels()
		{

		}

		protected override async Task<IList<ProductViewModel>> LoadMoreItemsOverrideAsync(CancellationToken c, int count)
		{
			VRService service = VRService.Default;
			if (VRViewModelHelper.CheckIsOffline())
			{
				throw new Exception("Can not load data in offline.");
			}

			// Devices are sent grouped by type ID; for example, devices 1 and 2 of type 5 and
			// device 3 of type 7 become {5: [1, 2], 7: [3]}. A null device list gives an empty
			// dictionary.
			Dictionary<int, IEnumerable<int>> devicesDict = new Dictionary<int, IEnumerable<int>>();
			IEnumerable<Device> devices = _devices;
			// With MyDevices, only the user's own devices are sent, narrowed to those in _devices
			// unless _devices is null or empty, in which case every user device is kept.
			if (_deviceFilter == DeviceFilters.MyDevices)
			{
				devices = service.UserDevices.Where(p => _devices == null || _devices.Count == 0 || _devices.Any(d => d.ID == p.ID));
			}
			if (devices != null)
			{
				foreach (var g in devices.GroupBy(p => p.TypeID))
				{
					devicesDict.Add(g.Key, g.Select(p => p.ID));
				}
			}

			// Captured before the await so the check after the request can tell whether OnReset
			// ran meanwhile.
			int resetCount = _resetCount;
			ProductsPage page;
			try
			{
				using (var client = VRService.Default.GetClient())
				{
					// Null key, categories and genres go out as empty values; the group is always
					// None and the platform list is always PC.
					page = await client.GetProductsAsync(_offset, count, _key ?? string.Empty, ProductGroups.None, _categories ?? new List<ProductCategories>(),
						devicesDict, _order, new[] { ProductPlatforms.PC }, _genres ?? new List<ProductGenres>());
				}
			}
			catch (Exception ex)
			{
				// The failure is logged and rethrown to the caller.
				UtilityHelper.PrintLog(string.Format("[All VR] Load more items failed: {0}", ex), null, true);
				throw ex;
			}

			List<ProductViewModel> viewModels = new List<ProductViewModel>();
			foreach (var product in page.Products ?? new List<Product>())
			{
				// A product already in the list is skipped, so one returned by two pages appears
				// once.
				if (this.Any(p => p.Product.ID == product.ID)) { continue; }
				viewModels.Add(new ProductViewModel(product));
			}

			// After a reset the returned items are still handed back, but the offset and
			// more-items flag are left for the new query.
			if (resetCount != _resetCount) { return viewModels; }
			// The offset moves by the raw count, skipped duplicates included. Example: offset 20,
			// 10 returned, Total 25 gives offset 30 and no more items; an empty page also stops
			// loading.
			int fetched = (page.Products ?? new List<Product>()).Count();
			_offset += fetched;
			_hasMoreItems = fetched > 0 && _offset < page.Total;
			return viewModels;
		}
		protected override void OnReset()
		{
			base.OnReset();
			_hasMoreItems = true;
			_offset = 0;
			_resetCount++;
		}

		protected override bool HasMoreItemsOverride()
		{
			return _hasMoreItems;
		}
	}
}
