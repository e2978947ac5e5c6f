/*
 * Gives the comments dialog a back button that closes it through the main window's modal handling.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.ViewModel.GameStore;
using Ixtelin.Evnelia.ViewModel;

using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM;
using Ixtelin.WPF.Library.MVVM.Messaging;
using Ixtelin.Evnelia.Services;

namespace Ixtelin.Evnelia.View.GameStore
{
	/// <summary>
	/// Interaction logic for CommentsDialogView.xaml
	/// </summary>
	public partial class CommentsDialogView : UserControl
	{

		#region Constructor

		public CommentsDialogView()
		{
			this.InitializeComponent();
		}

		#endregion

		private void BackClick(object sender, RoutedEventArgs e)
		{
			// The dialog is closed only when its DataContext is a VMComments, because that view
			// model is what CloseModalWindow receives.
			VMComments vm = this.DataContext as VMComments;
			if (null != vm)
			{
				ViewModelLocator.MainWindowVM.CloseModalWindow(vm);
			}
		}

	}
}
