using System;
using System.Windows;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    /// <summary>
    /// Event data for the content transition completed event of the TransitionContentControl.
    /// </summary>
    public class TransitionContentChangedArgs : EventArgs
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
        public object newContent { get; set; }

        /// <summary>
        /// Gets or sets the visual root of the new content.
        /// </summary>
        public DependencyObject NewVisualRoot { get; set; }
    }
}
