/*
 * Code-behind for the defrag view that, once loaded, has its VMDefrag data context build its
 * defrag items and focuses the defrag button when it becomes visible.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.ViewModel.Utilities;
using Ixtelin.Evnelia.Services.WindowsSystem;

namespace Ixtelin.Evnelia.View.Utilities
{
	/// <summary>
	/// DefragView.xaml 的交互逻辑
	/// </summary>
	public partial class DefragView
	{
		public DefragView()
		{
			InitializeComponent();
			Loaded += DefragView_Loaded;
		}

		void DefragView_Loaded(object sender, RoutedEventArgs e)
		{
			(DataContext as VMDefrag).InitDefragItems();
			VisualUtilities.FocusWhenVisible(DefragView_Defrag_Button);
		}

	}
}
