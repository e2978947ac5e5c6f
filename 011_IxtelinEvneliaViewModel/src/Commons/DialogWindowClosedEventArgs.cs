using Ixtelin.Evnelia.Model.System;
using System;

namespace Ixtelin.Evnelia.ViewModel.Commons
{
    /// <summary>
    /// Include the dialog result if the dialog closed.
    /// </summary>
    /// <remarks>Usually, the function line ShowDialog() will suspend the current thread, then we need to excute some other actions after the dialog closed.
    /// We need to figure out why users clicked OK or Cancel button in order to excute the next tasks. That's why we design this EventArgs class now.
    /// </remarks>
    public class DialogWindowClosedEventArgs : EventArgs
    {
        #region Data Members

        public DialogResult Result { get; private set; }

        #endregion

        #region Constructors

        public DialogWindowClosedEventArgs(DialogResult result)
        {
            this.Result = result;
        }

        #endregion
    }
}
