// Stand-in for Ixtelin.WPF.Library's messenger: MvvmLight's Messenger (register with or without a token, send, unregister).
// One instance serves Messenger.Default, BaseViewModel.MessengerInstance and MvvmLight's own default.
namespace Ixtelin.WPF.Library.MVVM.Messaging
{
    public interface IMessenger : GalaSoft.MvvmLight.Messaging.IMessenger
    {
    }

    public class Messenger : GalaSoft.MvvmLight.Messaging.Messenger, IMessenger
    {
        private static readonly Messenger _default = CreateDefault();

        public static new Messenger Default
        {
            get { return _default; }
        }

        private static Messenger CreateDefault()
        {
            var messenger = new Messenger();
            GalaSoft.MvvmLight.Messaging.Messenger.OverrideDefault(messenger);
            return messenger;
        }
    }
}
