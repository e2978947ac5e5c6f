/*
 * Fires the attached trigger's actions whenever a language-type notification is sent through the
 * default messenger, passing the message itself on as the action parameter.
 */
using Ixtelin.Evnelia.Model.System;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Ixtelin.Evnelia.Toolkit.Triggers
{
    public class LanguageChangeTrigger : TriggerBase<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // Registration starts only once the trigger is attached to an element.
            Messenger.Default.Register<NotificationMessage<LanguageType>>(this, OnLanguageChanged);
        }

        private void OnLanguageChanged(NotificationMessage<LanguageType> obj)
        {
            this.InvokeActions(obj);
        }
    }
}
