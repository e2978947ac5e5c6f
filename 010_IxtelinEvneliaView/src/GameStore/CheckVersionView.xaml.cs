/*
 * Drives the version check from the VMCheckVersion data context. On load it either acts at once on
 * a shared static compatibility result or subscribes to the view model's completion event and
 * starts its async check. Success navigates to the view model's target, wrapped in a
 * ContentControl. Any other status is shown by SetStatus, and unloading removes the subscription.
 */
using Ixtelin.Evnelia.ViewModel.GameStore;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixtelin.Evnelia.View.GameStore
{
	/// <summary>
	/// Interaction logic for CheckVersionView.xaml 
	/// Given the name and due to the usage case, this view checks the client version against Mezzanine resources to be compatiable
	/// </summary>
	public partial class CheckVersionView : UserControl
	{

		public CheckVersionView()
		{
			InitializeComponent();
		}

		private async void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Without a VMCheckVersion data context the view does nothing.
			var vm = this.DataContext as VMCheckVersion;
			if (vm == null)
				return;

			// The static value is shared by every instance, so once it is set no new check starts
			// and no handler is attached.
			if (VMCheckVersion.IsVersionCompatiable != null){
				if (VMCheckVersion.IsVersionCompatiable.Value)
					NavigationCommands.GoToPage.Execute(new ContentControl() { Content = vm.GetNavigationTarget() }, this);
				else
					SetStatus(VMCheckVersionStatuses.PackageOutdated);

				return;
			}
			
			// Subscribing before InitAsync runs means a completion raised during the call is still
			// handled.
			vm.CheckCompleted += vm_CheckCompleted;
			await vm.InitAsync();

		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			var vm = this.DataContext as VMCheckVersion;
			if (vm == null)
				return;

			vm.CheckCompleted -= vm_CheckCompleted;
		}

		private void vm_CheckCompleted(object sender, System.EventArgs e)
		{
			var vm = this.DataContext as VMCheckVersion;
			if (vm == null)
				return;
			if (vm.Status == VMCheckVersionStatuses.Success)
				NavigationCommands.GoToPage.Execute(new ContentControl() { Content = vm.GetNavigationTarget() }, this);
			else
				SetStatus(vm.Status);
		}

		/// <summary>
		/// Collapsing all three elements first leaves at most one visible; None, Success and
		/// unknown values leave all hidden.
		/// </summary>
		private void SetStatus(VMCheckVersionStatuses status)
		{
			this.CheckVersionCompatibilityAnimation.Visibility = Visibility.Collapsed;
			this.ConnectionErrorTextBlock.Visibility = Visibility.Collapsed;
			this.VersionIncompatiableTextBlock.Visibility = Visibility.Collapsed;
			switch (status)
			{
				case VMCheckVersionStatuses.None:
					break;
				case VMCheckVersionStatuses.Checking:
					this.CheckVersionCompatibilityAnimation.Visibility = Visibility.Visible;
					break;
				case VMCheckVersionStatuses.ConnectionError:
					this.ConnectionErrorTextBlock.Visibility = Visibility.Visible;
					break;
				case VMCheckVersionStatuses.Success:
					break;
				case VMCheckVersionStatuses.PackageOutdated:
					this.VersionIncompatiableTextBlock.Visibility = Visibility.Visible;
					break;
				default:
					break;
			}

		}
	}
}
