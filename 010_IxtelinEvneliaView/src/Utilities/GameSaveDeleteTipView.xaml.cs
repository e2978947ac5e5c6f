/*
 * Code-behind for the save-delete tip control; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Utilities
{
	/// <summary>
	/// GameSaveDeleteTipView.xaml 的交互逻辑
	/// </summary>
	public partial class GameSaveDeleteTipView : UserControl
	{
		public GameSaveDeleteTipView()
		{
			InitializeComponent();
		}
	}
}
