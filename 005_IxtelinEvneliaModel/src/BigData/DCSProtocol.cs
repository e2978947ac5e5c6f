// The usage-data protocol that DCSProtocolCallback derives from; it declares no messages.
namespace Ixtelin.Evnelia.Model.BigData
{
    public abstract class DCSProtocol
    {
    }
}
