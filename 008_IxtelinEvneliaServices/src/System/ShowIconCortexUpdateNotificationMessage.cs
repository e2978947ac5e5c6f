using Ixtelin.WPF.Library.MVVM.Messaging;

namespace Ixtelin.Evnelia.Services.System
{
    /// <summary>
    /// Message notifies the file to show update notification hint
    /// </summary>
    public class ShowIconCortexUpdateNotificationMessage : MessageBase
    { }
}
