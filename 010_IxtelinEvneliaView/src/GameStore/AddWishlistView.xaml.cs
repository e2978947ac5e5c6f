/*
 * Code-behind for a user control whose constructor only loads its markup-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.View.GameStore
{
	public partial class AddWishlistView : UserControl
	{
		public AddWishlistView()
		{
			InitializeComponent();
		}
	}
}
