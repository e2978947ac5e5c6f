/*
 * Code-behind for a WPF user control that builds its XAML content, then sets its DataContext to a
 * view model read from ViewModelLocator.
 */
using Ixtelin.Evnelia.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Games
{
    /// <summary>
    /// Interaction logic for RestoreBalloonTipView.xaml
    /// </summary>
    public partial class RestoreBalloonTipView : UserControl
    {
        public RestoreBalloonTipView()
        {
            InitializeComponent();
            this.DataContext = ViewModelLocator.RestoreProgressBalloonTipVM;
        }
    }
}
