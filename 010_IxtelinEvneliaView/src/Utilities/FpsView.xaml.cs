/*
 * Code-behind that tells its VMFps data context when the control is loaded and unloaded. The view
 * model captured on load is reused on unload, so neither call happens if the data context was not
 * a VMFps.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.ViewModel.Utilities;


namespace Ixtelin.Evnelia.View.Utilities
{
	/// <summary>
	/// FpsView.xaml 的交互逻辑
	/// </summary>
	public partial class FpsView
	{
		VMFps _vm;

		public FpsView()
		{
			InitializeComponent();
		}
		
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			_vm = DataContext as VMFps;
			if (_vm != null)
			{
				_vm.OnViewLoaded();
			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (_vm != null)
			{
				_vm.OnViewUnloaded();
			}
		}
	}
}
