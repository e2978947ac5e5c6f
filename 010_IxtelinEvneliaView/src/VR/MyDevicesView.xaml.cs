/*
 * Shows a searchable list of devices in WPF and tells a VMMyDevices data context when the view
 * loads and unloads. Search text changes make the device list keep only the devices whose name
 * contains the text, ignoring case.
 */
namespace Ixtelin.Evnelia.View.VR
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using Ixtelin.Evnelia.Toolkit.Controls;
	using Ixtelin.Evnelia.ViewModel.VR;

	public partial class MyDevicesView : UserControl
	{
		private CollectionViewSource _devicesSource;

		public MyDevicesView()
		{
			this.InitializeComponent();
			_devicesSource = Resources["DevicesSource"] as CollectionViewSource;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (DataContext is VMMyDevices)
			{
				((VMMyDevices)DataContext).ViewLoad(this);
			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (DataContext is VMMyDevices)
			{
				((VMMyDevices)DataContext).ViewUnload();
			}
		}

		private void SearchBox_TextChanged(object sender, System.EventArgs e)
		{
			// Removing before adding keeps a single subscription, and re-attaching the handler
			// makes the view run the filter again over every item.
			_devicesSource.Filter -= DevicesSource_Filter;
			_devicesSource.Filter += DevicesSource_Filter;
		}

		private void DevicesSource_Filter(object sender, FilterEventArgs e)
		{
			var filter = Search.Text ?? System.String.Empty;
			var deviceVm = e.Item as DeviceViewModel;
			// An empty search text keeps every device, since any string contains "".
			e.Accepted = (deviceVm.Device.Name ?? System.String.Empty).ToLowerInvariant().Contains(filter.ToLowerInvariant());
		}
	}
}
