using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class AllGamesView : UserControl
    {
        public AllGamesView()
        {
            InitializeComponent();
        }
    }
}
