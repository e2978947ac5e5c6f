/*
 * Handles Enter in the reply text box. Ctrl+Enter puts a line break at the caret, and Enter alone
 * submits the reply through the view model when the view model allows it.
 */
using Ixtelin.Evnelia.ViewModel.GameStore;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Ixtelin.Evnelia.View.GameStore
{
    /// <summary>
    /// ReplyCommentView.xaml 的交互逻辑
    /// </summary>
    public partial class ReplyCommentView : UserControl
    {
        public ReplyCommentView()
        {
            this.InitializeComponent();
        }

        private void OnCommentContent_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    // Example: text "ab" with the caret at 1 and nothing selected becomes "a\nb"
                    // with the caret at 2. Any selected text is replaced by the line break.
                    int caret = textBox.SelectionStart;
                    if (textBox.Text == null)
                    {
                        // Null text becomes a single line break, and the caret is placed one past
                        // the old SelectionStart.
                        textBox.Text = "\n";
                    }
                    else
                    {
                        textBox.Text = textBox.Text.Remove(caret, textBox.SelectionLength).Insert(caret, "\n");
                    }
                    textBox.SelectionStart = caret + 1;
                }
                else
                {
                    // Submit runs only when DataContext is a VMReplyComment whose CanSubmit
                    // returns true; otherwise Enter does nothing here.
                    VMReplyComment vm = this.DataContext as VMReplyComment;
                    if (vm != null)
                    {
                        if (vm.CanSubmit())
                        {
                            vm.Submit();
                        }
                    }
                }
            }
        }
    }


}
