using Ixtelin.GameBooster.Service;
using System;
using System.Collections.Generic;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model.Data;
using Ixtelin.Evnelia.Lib.Common;
using Ixtelin.Evnelia.Lib.Data;
using Ixtelin.Evnelia.Lib.WMI;
using GamingZoneClient;
using RzManager;

namespace Ixtelin.Evnelia.Services.Core
{
    public class ScanGameCompleteEventArgs : EventArgs
    {
        public IEnumerable<Game> Games { get; set; }

        public ScanGameCompleteEventArgs(IEnumerable<Game> games)
        {
            Games = games;
        }
    }
}
