/*
 * Code-behind for a WPF user control: the constructor builds the content declared in its XAML,
 * then attaches a Loaded handler.
 */
using Ixtelin.Evnelia.ViewModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Games
{
    /// <summary>
    /// Interaction logic for BoostAndRestoreProgressView.xaml
    /// </summary>
    public partial class BoostAndRestoreProgressView : UserControl
    {
        public BoostAndRestoreProgressView()
        {
            InitializeComponent();
            // WPF can raise Loaded again each time the control re-enters a loaded visual tree.
            this.Loaded += BoostAndRestoreProgressView_Loaded;
        }

        void BoostAndRestoreProgressView_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
