using System;
using System.Windows;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// Event data for the content changing event of the TransitionContentControl.
    /// </summary>
    public class TransitionContentChangingArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the old content.
        /// </summary>
        public object OldContent { get; set; }

        /// <summary>
        /// Gets or sets the visual root of the old content.
        /// </summary>
        public DependencyObject OldVisualRoot { get; set; }

        /// <summary>
        /// Gets or sets the new content.
        /// </summary>
        public object NewContent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the change is cancelled.
        /// </summary>
        public bool IsCancel { get; set; }
    }
}
