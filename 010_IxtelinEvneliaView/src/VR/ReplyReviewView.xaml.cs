/*
 * Code-behind for the reply editor. On load it hands itself to a VMReplyReview data context and
 * puts the caret after any existing text, and on unload it tells that view model. In the text box,
 * Enter submits through the view model's SubmitCommand and Ctrl+Enter inserts a line break.
 * ShowError sets the error element's text key and animates its opacity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixtelin.Evnelia.ViewModel.VR;
using ElementSprite;

namespace Ixtelin.Evnelia.View.VR
{
    public partial class ReplyReviewView : UserControl, IReplyReviewView
    {
        public ReplyReviewView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is VMReplyReview)
            {
                (this.DataContext as VMReplyReview).ViewLoaded(this);
            }

            if (Content.Text != null)
            {
                // Puts the caret after any prefilled text so typing continues at the end. For
                // example, a 12-character reply puts the caret at index 12.
                Content.SelectionStart = Content.Text.Length;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is VMReplyReview)
            {
                (this.DataContext as VMReplyReview).ViewUnloaded();
            }
        }

        private void Content_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return; 
            }

            if (e.Key == Key.Enter)
            {       
                // Ctrl+Enter replaces the current selection with a newline and moves the caret
                // just past it. With the caret at 4, the newline lands at index 4 and the caret at
                // 5.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    int caretIndex = textBox.SelectionStart;
                    textBox.SelectedText = "\n";

                    textBox.CaretIndex = caretIndex + 1; 
                }
                else
                {
                    VMReplyReview viewModel = this.DataContext as VMReplyReview;
                    // Submission happens only when a VMReplyReview is the data context and its
                    // command reports it can execute.
                    if (viewModel != null && viewModel.SubmitCommand.CanExecute(null))
                    {
                        viewModel.SubmitCommand.Execute(null); 
                    }
                }        
            }
        }

        public async void ShowError(string textKey)
        {
            Error.TextKey = textKey;

            Script script = new Script();
            // The script raises the error element's opacity to 1 and later brings it back to 0.
            script.NextStage().Opacity.To(1).Set(1.0d, 3.0d).To(0);

            try
            {
                await Error.Sprite().ExecuteAsync(script);
            }
            catch
            {
            }
        }
    }
}
