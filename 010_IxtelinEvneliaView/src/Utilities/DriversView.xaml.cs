/*
 * Code-behind for the drivers view; it only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Utilities
{
	/// <summary>
	/// DriversView.xaml 的交互逻辑
	/// </summary>
	public partial class DriversView
	{
		public DriversView()
		{
			InitializeComponent();
		}

	}
}
