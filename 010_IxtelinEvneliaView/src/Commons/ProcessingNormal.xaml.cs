using System.Windows.Controls;

namespace Ixtelin.Evnelia.View.Commons
{
    /// <summary>
    /// Interaction logic for ProcessingNormal.xaml
    /// </summary>
    public partial class ProcessingNormal : UserControl
    {
        public ProcessingNormal()
        {
            InitializeComponent();
        }
    }
}
