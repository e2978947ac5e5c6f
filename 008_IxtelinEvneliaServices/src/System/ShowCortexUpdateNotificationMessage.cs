using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.Services.System
{
    /// <summary>
    /// Message notifies the file to show the update notification
    /// </summary>
    public class ShowCortexUpdateNotificationMessage : MessageBase
    { }
}
