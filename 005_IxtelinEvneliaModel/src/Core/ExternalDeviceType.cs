/*
 * Device bit flags where Keyboard is 6, the union of HandShank and PartialHandShank.
 */
using System;


namespace Ixtelin.Evnelia.Model.Core
{
    [Flags]
    public enum ExternalDeviceType
    {
        None = 0,
        Mouse = 1,
        HandShank = 2,
        PartialHandShank = 4,
        Keyboard=2|4
    }
}
