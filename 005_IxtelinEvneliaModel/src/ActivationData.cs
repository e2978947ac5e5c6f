/*
 * Snapshot of licence activation: Pro and suspension flags, whether the state is temporary, the
 * active period, the expiry date and any error.
 */
using System;

namespace Ixtelin.Evnelia.Model
{
    public class ActivationData
    {
        public bool IsPro { get; set; }
        public bool IsTemporaryState { get; set; }
        public TimeSpan ActivePeriod { get; set; }
        public DateTime ExpiredDate { get; set; }
        public ActivationErrors Error { get; set; }
        public bool IsProSuspended { get; set; }
    }
}
