using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
    public partial class AllPromotionsView : UserControl
    {
        public AllPromotionsView()
        {
            InitializeComponent();
        }

        // The promotions come in one load; the list only loads when told that more items are needed.
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            PromotionsList.NotifyLoadMoreItems(true);
        }
    }
}
