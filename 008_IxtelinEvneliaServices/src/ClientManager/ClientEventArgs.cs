/*
 * Carries a client, the kind of change and an integer change code to event handlers; all three are
 * set once in the constructor and can't be changed from outside.
 */
using System;
using Ixtelin.Evnelia.Model.ClientManager;

namespace Ixtelin.Evnelia.Services.ClientManager
{
    public class ClientEventArgs : EventArgs
    {
        public const int ServiceChangeCode = 0;
        
        public ClientChangeTypes ChangeType { get; private set; }        

        public Client ClientClone { get; private set; }

        public int ChangeCode { get; private set; }

        public ClientEventArgs(Client clientClone, ClientChangeTypes changeType, int changeCode)
        {
            this.ClientClone = clientClone;
            this.ChangeType = changeType;
            this.ChangeCode = changeCode;
        }
    }
}
