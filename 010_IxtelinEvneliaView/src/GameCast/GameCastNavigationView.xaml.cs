/*
 * Hosts a frame of game-cast pages built from the VMGameCastNavigation in DataContext. The
 * constructor routes the frame's view creation through GetView. GetView builds pages only after
 * OnUserControlLoaded has cached the view model; before that, and for other targets, it uses the
 * frame's default. After each page change, the presented view model becomes ActiveVM and the
 * change is reported to the navigation-bar detect module.
 */
namespace Ixtelin.Evnelia.View.GameCast
{
	using Ixtelin.Evnelia.Model.BigData.Interfaces;
	using Ixtelin.Evnelia.Model.System;
	using Ixtelin.Evnelia.Services;
	using Ixtelin.Evnelia.Services.BigData;
	using Ixtelin.Evnelia.Toolkit.Controls;
	using Ixtelin.Evnelia.ViewModel;
	using Ixtelin.Evnelia.ViewModel.GameCast;
	using Ixtelin.WPF.Library.MVVM;
	using System;
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Markup;

	public partial class GameCastNavigationView : UserControl
	{
		/// <summary>
		/// Cached on Loaded and null until then, which makes GetView fall back to the frame's
		/// default view.
		/// </summary>
		private VMGameCastNavigation _vm;

		public GameCastNavigationView()
		{
			InitializeComponent();
		    Frame.OverrideGetView(this.GetView);
			Frame.PageChanged += this.Frame_PageChanged;
		}

		private async void Frame_PageChanged(object sender, EventArgs e)
		{
			try
			{
				var vm = ViewModelLocator.MainWindowVM.ActiveVM as VMMainNavigation;
				var page = this.DataContext as VMGameCastNavigation;
				// A page built by GetView is a ContentPresenter whose Content is the page view
				// model, so that view model becomes the active one.
				if (Frame.CurrentTarget is GameCastNavigationTypes && Frame.CurrentView is ContentPresenter)
				{
					page.ActiveVM = (Frame.CurrentView as ContentPresenter).Content as IBaseViewModel;
				}
				var navBar = DCSService.GetDetectModule<INavigationBarDetectModule>();
				if (navBar != null && vm != null && page != null)
				{
					navBar.PageChanged(vm.CurrentPage, page.CurrentPage);
					// The main navigation's page and this control's page are recorded before the
					// data is written out; any exception here, including one from the await, only
					// gets logged.
					await navBar.SerializeAvroDataToFileAync();
				}
			}
			catch (Exception ex)
			{
				UtilityHelper.PrintLog(string.Format("[GameCastNavigationView] Frame_PageChanged failed.\r\n{0}", ex), null, true);
			}
		}

		public object GetView(object target, object e)
		{
			if (this._vm == null || !(target is GameCastNavigationTypes))
			{
			    return this.Frame.DefaultGetView(target);
			}
		    IBaseViewModel content = this._vm.GetNewPage((GameCastNavigationTypes)target);
		    ContentPresenter contentPresenter;
		    contentPresenter = new ContentPresenter
		    {
		        Content = content
		    };
		    return contentPresenter;
		}

		private void OnUserControlLoaded(object sender, RoutedEventArgs e)
		{
			this._vm = (this.DataContext as VMGameCastNavigation);
			if (this._vm == null)
			{
				return;
			}
			// A stored page resumes navigation there; otherwise the first frame item is selected.
			if (this._vm.CurrentPage != null && !string.IsNullOrEmpty(((object)this._vm.CurrentPage).ToString()))
			{
			    this.Frame.GoTo((GameCastNavigationTypes)(object)this._vm.CurrentPage, null);

				return;
			}
			this.Frame.SelectedIndex = 0;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Process.Start("explorer.exe", "https://forum.example/index.php?forums/cortex-beta.140/");
			}
			catch
			{
			}
		}
	}
}
