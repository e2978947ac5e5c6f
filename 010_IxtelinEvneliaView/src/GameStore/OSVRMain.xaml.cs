/*
 * Code-behind for a user control that only loads its markup, a combo box and a button, with no
 * handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ServiceModel;
using Ixtelin.GameStore;

namespace Ixtelin.Evnelia.View.GameStore
{
    /// <summary>
    /// Interaction logic for OSVRMain.xaml
    /// </summary>
    public partial class OSVRMain : UserControl
    {
        
        public OSVRMain()
        {
            // Builds the XAML layout; until this runs, shareComboBox and CopyLink stay null.
            this.InitializeComponent();
        }
    }
}
