/*
 * Bit flags 1, 2 and 4; the zero default names no member.
 */
using System;


namespace Ixtelin.Evnelia.Model.Core
{
    [Flags]
    public enum BoostState
    {
        Normal = 0x1,
        Boosted = 0x2,
        Stoped = 0x4
    }
}
