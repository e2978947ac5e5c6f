/*
 * Wraps a sequence of Game objects in EventArgs so an event can pass it to its handlers.
 */
using System;
using System.Collections.Generic;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.Core
{
    public class ScanGameCompleteEventArgs : EventArgs
    {
        public IEnumerable<Game> Games { get; set; }

        public ScanGameCompleteEventArgs(IEnumerable<Game> games)
        {
            // Games keeps the reference the caller passed, including null, with no copy or check.
            Games = games;
        }
    }
}
