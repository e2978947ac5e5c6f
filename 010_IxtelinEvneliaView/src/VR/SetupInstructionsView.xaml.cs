/*
 * Code-behind for the VR setup instructions view. It only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace Ixtelin.Evnelia.View.VR
{
    /// <summary>
    /// Setup Instruction for VR.
    /// </summary>
    public partial class SetupInstructionsView : UserControl
    {
        public SetupInstructionsView()
        {
            InitializeComponent();
        }
    }
}
