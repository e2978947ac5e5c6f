/*
 * Code-behind that, on load, caches its VMDiagnose data context, hands it a callback for result
 * changes, and queues focus for the analysis and stop buttons.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.ViewModel.Utilities;
using Ixtelin.Evnelia.Services.WindowsSystem;

namespace Ixtelin.Evnelia.View.Utilities
{
	/// <summary>
	/// DiagnoseView.xaml 的交互逻辑
	/// </summary>
	public partial class DiagnoseView
	{
		VMDiagnose _vm;

		public DiagnoseView()
		{
			InitializeComponent();
			Loaded += DiagnoseView_Loaded;
		}

		void DiagnoseView_Loaded(object sender, RoutedEventArgs e)
		{
			_vm = DataContext as VMDiagnose;

			// The view model calls this action whenever its diagnosis text changes, keeping the
			// newest output in view.
			_vm.DiagnoseResultChangedAction = DiagnoseResultChanged;
			VisualUtilities.FocusWhenVisible(DiagnoseView_Analysis_Button);
			VisualUtilities.FocusWhenVisible(DiagnoseView_Stop_Button);
		}



		void DiagnoseResultChanged()
		{
			// The scroll is queued on the UI dispatcher, so it runs on the UI thread whichever
			// thread raised the callback.
			Dispatcher.InvokeAsync(() =>
			{
				DiagnoseView_DiagnosisContent_ScrollViewer.ScrollToBottom();
			});
			
		}

	}
}
