/*
 * Code-behind for the review editor. It mirrors the reply editor: on load it passes itself to a
 * VMWriteReview data context and moves the caret to the end of the text, and on unload it notifies
 * that view model. In the content box, plain Enter triggers SubmitCommand and Ctrl+Enter adds a
 * line break. ShowError shows a localized error key by animating the error element's opacity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixtelin.Evnelia.ViewModel.VR;
using ElementSprite;

namespace Ixtelin.Evnelia.View.VR
{
    public partial class WriteReviewView : UserControl, IWriteReviewView
    {
        public WriteReviewView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is VMWriteReview)
            {
                (this.DataContext as VMWriteReview).ViewLoaded(this);
            }

            if (Content.Text != null)
            {
                // Starts editing after any existing review text. For example, text "Good" places
                // the caret at index 4.
                Content.SelectionStart = Content.Text.Length;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is VMWriteReview)
            {
                (this.DataContext as VMWriteReview).ViewUnloaded();
            }
        }

        private void ContentTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            if (e.Key == Key.Enter)
            {
                // The newline replaces any selected text. Select with length 0 then leaves a bare
                // caret one position after where the selection began, e.g. from 7 to 8.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    int caret = textBox.SelectionStart;
                    textBox.SelectedText = "\n";

                    textBox.Select(caret + 1, 0);
                }
                else
                {
                    VMWriteReview viewModel = this.DataContext as VMWriteReview;
                    // Nothing happens if the data context is not a VMWriteReview or the command
                    // cannot currently execute.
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
            // The error element's opacity is animated up to 1 and then back down to 0.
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
