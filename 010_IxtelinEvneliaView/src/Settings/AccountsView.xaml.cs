/*
 * Markup-only control; the constructor just loads its XAML through InitializeComponent.
 */
namespace Ixtelin.Evnelia.View.Settings
{
    using System.Windows.Controls;

    public partial class AccountsView : UserControl
    {
        public AccountsView()
        {
            InitializeComponent();
        }
    }
}
