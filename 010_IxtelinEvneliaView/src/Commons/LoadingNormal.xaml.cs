using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Commons
{
    /// <summary>
    /// Interaction logic for LoadingNormal.xaml
    /// </summary>
    public partial class LoadingNormal : UserControl
	{
        public LoadingNormal()
		{
			this.InitializeComponent();
		}
    }
}
