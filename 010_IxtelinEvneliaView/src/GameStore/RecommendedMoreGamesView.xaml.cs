/*
 * Code-behind for a WPF user control that loads its XAML layout and handles mouse-wheel scrolling
 * of a ListBoxEx by moving its virtualizing panel through IScrollInfo.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Ixtelin.Evnelia.Toolkit.Controls;
using Ixtelin.Evnelia.Toolkit.Helper;

namespace Ixtelin.Evnelia.View.GameStore
{
    /// <summary> Interaction logic for RecommendedMoreGamesView.xaml </summary>
    public partial class RecommendedMoreGamesView : UserControl
    {
        #region Constructor

        public RecommendedMoreGamesView()
        {
            InitializeComponent();
        }

        #endregion

        #region Utilities

        private void ListBoxEx_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var virtualPanel = (sender as ListBoxEx).FindChildren<VirtualizingPanel>();
            // If no panel is found, the event stays unhandled, so the list's default scrolling
            // still applies.
            if (virtualPanel == null)
            {
                return;
            }

            var scrollInto = virtualPanel as IScrollInfo;
            // A negative Delta means the wheel turned toward the user, so the list scrolls down; a
            // Delta of zero scrolls up.
            if (e.Delta < 0)
            {
                scrollInto.MouseWheelDown();
            }
            else
            {
                scrollInto.MouseWheelUp();
            }
            e.Handled = true; //we need to prevent listboxex scroll event conflict with its scroll info event above.
        }
        #endregion
    }
}
