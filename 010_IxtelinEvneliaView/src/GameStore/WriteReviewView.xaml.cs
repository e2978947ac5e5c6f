/*
 * Handles keys for a review editor: Enter submits through VMWriteReview when CanSubmit allows it,
 * Ctrl+Enter inserts a line break, and on load the caret moves to the end of any existing text.
 */
namespace Ixtelin.Evnelia.View.GameStore
{
    using Ixtelin.Evnelia.ViewModel.GameStore;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for WriteReviewView.xaml
    /// </summary>
    public partial class WriteReviewView : UserControl
    {
        public WriteReviewView()
        {
            InitializeComponent();
        }

        private void ContentTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }

            if (e.Key == Key.Return)
            {
                // Assigning Text resets the caret, so the old SelectionStart is saved and restored
                // one past the new line break. Example: "ab" with the caret at 1 becomes "a\nb"
                // with the caret at 2, and any selected text stays in place.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    int caret = tb.SelectionStart;
                    if (tb.Text == null)
                    {
                        tb.Text = "\n";
                    }
                    else
                    {
                        tb.Text = tb.Text.Insert(caret, "\n");
                    }

                    tb.SelectionStart = caret + 1;
                }
                else
                {
                    // Plain Enter submits only when a VMWriteReview is present and CanSubmit
                    // returns true, and the key is not marked handled.
                    VMWriteReview vm = this.DataContext as VMWriteReview;
                    if (vm != null && vm.CanSubmit())
                    {
                        vm.Submit();
                    }
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ContentTextBox.Text != null)
            {
                ContentTextBox.SelectionStart = ContentTextBox.Text.Length;
            }
        }
    }
}
