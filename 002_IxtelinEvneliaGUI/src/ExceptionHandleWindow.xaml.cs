/*
 * Declares a WPF window whose constructor builds the content defined in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.GUI
{
    /// <summary>
    /// ExceptionHandleWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExceptionHandleWindow : Window
    {
        public ExceptionHandleWindow()
        {
            // The generated XAML loader must run before any named controls are accessed.
            InitializeComponent();
        }
    }
}
