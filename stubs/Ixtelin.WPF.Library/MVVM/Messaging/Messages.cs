// Stand-in for Ixtelin.WPF.Library's message types: a sender-carrying base and messages with one content value.
namespace Ixtelin.WPF.Library.MVVM.Messaging
{
    public class MessageBase : GalaSoft.MvvmLight.Messaging.MessageBase
    {
        public MessageBase()
        {
        }

        public MessageBase(object sender)
            : base(sender)
        {
        }
    }

    public class GenericMessage<T> : MessageBase
    {
        public GenericMessage(object sender, T content)
            : base(sender)
        {
            Content = content;
        }

        public T Content { get; protected set; }
    }

    public class NotificationMessage<T> : MessageBase
    {
        public NotificationMessage(T content)
        {
            Content = content;
        }

        public T Content { get; protected set; }
    }

    public class PropertyChangedMessage<T> : MessageBase
    {
        public PropertyChangedMessage(object sender, T oldValue, T newValue, string propertyName)
            : base(sender)
        {
            OldValue = oldValue;
            NewValue = newValue;
            PropertyName = propertyName;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }

        public string PropertyName { get; private set; }
    }
}
