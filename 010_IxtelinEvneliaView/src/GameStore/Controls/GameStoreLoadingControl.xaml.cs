/*
 * Hosts the loading indicator and sets its Panel.ZIndex to 99, so it draws over siblings in the
 * same panel that have a lower ZIndex.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.GameStore.Controls
{
    /// <summary>
    /// Interaction logic for GameStoreLoadingControl.xaml
    /// </summary>
    public partial class GameStoreLoadingControl : UserControl
    {
        public GameStoreLoadingControl()
        {
            InitializeComponent();

            SetValue(Panel.ZIndexProperty, 99);
        }
    }
}
