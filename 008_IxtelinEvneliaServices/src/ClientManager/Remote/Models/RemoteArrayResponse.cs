/*
 * Reply shape holding a result code and a list of T items.
 */
using System.Collections.Generic;

namespace Ixtelin.Evnelia.Services.ClientManager.Remote.Models
{
    class RemoteArrayResponse<T>
    {
        public RemoteCodes Code { get; set; }

        public List<T> Items { get; set; }
    }
}
