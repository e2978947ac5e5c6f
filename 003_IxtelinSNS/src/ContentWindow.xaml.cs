/*
 * Shows content in a window whose template adds a top-right button that closes the window.
 */
namespace Ixtelin.SNS
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ContentWindow.xaml
    /// </summary>
    public partial class ContentWindow : Window
    {
        public ContentWindow()
        {
            // Loads the XAML, which wires the button's Click to OnCloseButtonClick.
            InitializeComponent();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
