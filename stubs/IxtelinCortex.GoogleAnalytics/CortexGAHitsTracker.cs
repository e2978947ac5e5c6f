// Stand-in for the maker's analytics hit tracker: records each hit (category, action, label, time) in memory instead of
// sending it to an analytics service. Hits shows what was recorded; at most MaxHits are kept.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxtelinCortex.GoogleAnalytics
{
    public class GAHit
    {
        public DateTime Time { get; set; }
        public string Category { get; set; }
        public string Action { get; set; }
        public string Label { get; set; }

        public override string ToString()
        {
            return string.Format("{0:o} {1}/{2}/{3}", Time, Category, Action, Label);
        }
    }

    public sealed class CortexGAHitsTracker
    {
        public const int MaxHits = 1000;

        private static readonly CortexGAHitsTracker instance = new CortexGAHitsTracker();
        private readonly List<GAHit> hits = new List<GAHit>();

        public static CortexGAHitsTracker Instance { get { return instance; } }

        private CortexGAHitsTracker()
        {
        }

        public IList<GAHit> Hits
        {
            get { lock (hits) return hits.ToArray(); }
        }

        public Task SendUpgradeHitAsync(string version) { return Send("Application", "Upgrade", version); }
        public Task SendDealsOpenHitAsync() { return Send("Deals", "Open", null); }
        public Task SendDealsCloseHitAsync() { return Send("Deals", "Close", null); }
        public Task SendOpenStoreForPurchaseHitAsync(string gameName, string platform) { return Send("Store", "OpenForPurchase", gameName + "|" + platform); }
        public Task SendBoostStartSystrayHitAsync() { return Send("Systray", "BoostStart", null); }
        public Task SendBoostRestoreSystrayHitAsync() { return Send("Systray", "BoostRestore", null); }
        public Task SendLaunchGameFromSystrayHitAsync(string gameName) { return Send("Systray", "LaunchGame", gameName); }
        public Task SendOpenMainUIFromSystrayHitAsync() { return Send("Systray", "OpenMainUI", null); }
        public Task SendEnableGamecasterHitAsync() { return Send("Gamecaster", "Enable", null); }
        public Task SendDisableGamecasterHitAsync() { return Send("Gamecaster", "Disable", null); }

        private Task Send(string category, string action, string label)
        {
            lock (hits)
            {
                hits.Add(new GAHit { Time = DateTime.UtcNow, Category = category, Action = action, Label = label });
                if (hits.Count > MaxHits)
                    hits.RemoveAt(0);
            }
            return Task.FromResult(0);
        }
    }
}
