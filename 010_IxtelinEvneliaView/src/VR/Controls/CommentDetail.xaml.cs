using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace Ixtelin.Evnelia.View.VR.Controls
{
    /// <summary>
    /// Comment Detail for comments and replies
    /// </summary>
    public partial class CommentDetail : UserControl
    {
        public CommentDetail()
        {
            InitializeComponent();
        }
    }
}
