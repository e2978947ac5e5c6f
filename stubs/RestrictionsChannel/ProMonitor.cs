// Stand-in for the maker's one-seat Pro monitor (RestrictionsChannel). The Pro check stays in force: this stand-in
// holds no Pro seat for anyone, so every UsePro is answered as not-Pro by raising ProOccupiedEvent, and the caller
// gives the Pro function up.
using System;
using System.Threading.Tasks;

namespace RestrictionsChannel
{
    public class ProMonitor
    {
        public string Server { get; private set; }
        public string UserId { get; private set; }
        public string ClientId { get; private set; }
        public bool IsInUse { get; private set; }

        /// <summary>Raised when the Pro seat can't be had (here: always, on UsePro).</summary>
        public event EventHandler ProOccupiedEvent;

        public void Init(string server, string userId, string token, string clientId)
        {
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(token))
                throw new ArgumentException("A user and a token are needed.");
            Server = server;
            UserId = userId;
            ClientId = clientId;
        }

        public Task UsePro()
        {
            if (UserId == null)
                throw new InvalidOperationException("Init first.");
            IsInUse = false;
            ProOccupiedEvent?.Invoke(this, EventArgs.Empty);
            return Task.FromResult(0);
        }

        public Task UnusePro()
        {
            IsInUse = false;
            return Task.FromResult(0);
        }
    }
}
