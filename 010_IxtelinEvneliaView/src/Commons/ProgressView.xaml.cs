/*
 * Code-behind for a progress control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Commons
{
	/// <summary>
	/// ProgressView.xaml 的互動邏輯
	/// </summary>
	public partial class ProgressView : UserControl
	{
		public ProgressView()
		{
			InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{

		}
	}
}
