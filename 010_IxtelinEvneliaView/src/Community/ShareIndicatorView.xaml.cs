/*
 * Code-behind for a user control whose only logic is loading its visual tree from XAML in the
 * constructor.
 */
using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Community
{
    /// <summary>
    /// ShareIndicatorView.xaml 的交互逻辑
    /// </summary>
    public partial class ShareIndicatorView : UserControl
    {
        #region Constructors
        public ShareIndicatorView()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
