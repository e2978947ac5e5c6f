/*
 * Reply to the client-type request: a result code plus type strings.
 */
using System.Collections.Generic;

namespace Ixtelin.Evnelia.Services.ClientManager.Remote.Models
{
    class RemoteClientTypeList : RemoteResponse
    {
        public List<string> Platform { get; set; }
    }
}
