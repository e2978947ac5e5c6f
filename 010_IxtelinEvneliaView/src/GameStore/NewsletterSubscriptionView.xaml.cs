/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore
{
    /// <summary> Interaction logic for NewsletterSubscriptionView.xaml </summary>
    public partial class NewsletterSubscriptionView : UserControl
    {
        #region Constructor

        public NewsletterSubscriptionView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
