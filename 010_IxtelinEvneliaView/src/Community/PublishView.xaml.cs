using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Community
{
	/// <summary>
	/// Interaction logic for PublishView.xaml
	/// </summary>
	public partial class PublishView : UserControl
	{
		public PublishView()
		{
			this.InitializeComponent();
		}
	}
}
