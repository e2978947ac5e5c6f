using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.ViewModel;
using Ixtelin.Evnelia.ViewModel.Community;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Community
{
	/// <summary>
	/// Interaction logic for CommunityNavigationView.xaml
	/// </summary>
	public partial class CommunityNavigationView : UserControl
	{
		VMCommunityNavigation _vm;

		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="CommunityNavigationView"/> class.
		/// </summary>
		public CommunityNavigationView()
		{
			this.InitializeComponent();

			this.Frame.OverrideGetView((v1, v2) => this.GetView(v1, v2));
		}
		#endregion

		#region Public Method
		/// <summary>
		/// Gets the view.
		/// </summary>
		/// <param name="target">The target.</param>
		/// <param name="args">The arguments.</param>
		/// <returns></returns>
		public object GetView(object target, object args)
		{
			if (this._vm == null || !(target is CommunityNavigationType))
				return this.Frame.DefaultGetView(target);


			var vm = this._vm.GetNewPage((CommunityNavigationType)target);
			return new ContentPresenter() { Content = vm };
		}
		#endregion

		#region Event Handler
		private void OnUserControlLoaded(object sender, RoutedEventArgs e)
		{
			_vm = this.DataContext as VMCommunityNavigation;

			if (_vm == null)
				return;

			if (_vm.CurrentPage == null || string.IsNullOrEmpty(_vm.CurrentPage.ToString()))
			{
				this.Frame.SelectedIndex = 0;
			}
			else
			{
				this.Frame.GoTo((CommunityNavigationType)_vm.CurrentPage, null);
			}
		}
		#endregion
	}

}
