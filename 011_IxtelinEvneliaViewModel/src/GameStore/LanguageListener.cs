using System;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    /// <summary>
    /// Turns the language change message into an event for the store pages that keep texts built in code.
    /// </summary>
    public class LanguageListener
    {
        private static readonly LanguageListener _default = new LanguageListener();

        private LanguageListener()
        {
            Messenger.Default.Register<NotificationMessage<LanguageType>>(this, OnLanguageChanged);
        }

        public static LanguageListener Default
        {
            get { return _default; }
        }

        public event EventHandler LanguageChangedEvent;

        private void OnLanguageChanged(NotificationMessage<LanguageType> message)
        {
            EventHandler handler = LanguageChangedEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
