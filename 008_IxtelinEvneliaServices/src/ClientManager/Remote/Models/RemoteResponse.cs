/*
 * Base reply shape holding only the remote result code that callers check.
 */
namespace Ixtelin.Evnelia.Services.ClientManager.Remote.Models
{
    class RemoteResponse
    {
        public RemoteCodes Code { get; set; }
    }
}
