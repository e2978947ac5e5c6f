// Stand-in for Ixtelin.WPF.Library's DialogMessage: asks a view to show a dialog and hands the user's answer to the callback.
// Kept apart from the other messages: its callback names a WPF type, which Mono cannot load.
using System;
using System.Windows;

namespace Ixtelin.WPF.Library.MVVM.Messaging
{
    public class DialogMessage : MessageBase
    {
        public DialogMessage(string content, Action<MessageBoxResult> callback)
        {
            Content = content;
            Callback = callback;
        }

        public string Content { get; private set; }

        public Action<MessageBoxResult> Callback { get; private set; }
    }
}
