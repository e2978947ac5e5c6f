/*
 * Lets other code reset the strip's horizontal scroll by finding the ScrollViewer inside the Strip
 * element.
 */
using System.Windows.Controls;
using Ixtelin.Evnelia.Toolkit.Helper;

namespace Ixtelin.Evnelia.View.GameStore.Controls
{
    /// <summary>
    /// The videos and screenshots strip of GameDetailView
    /// </summary>
    public partial class GameVideosAndScreenshots : UserControl
    {
        public GameVideosAndScreenshots()
        {
            InitializeComponent();
        }

        public void ScrollToLeftEnd()
        {
            // The ScrollViewer is found by walking Strip's visual tree; if none is found yet, the
            // call does nothing.
            ScrollViewer viewer = VisualTreeHelperEx.FindChildren<ScrollViewer>(this.Strip);
            if (viewer != null)
            {
                viewer.ScrollToLeftEnd();
            }
        }
    }
}
