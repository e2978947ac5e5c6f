/*
 * Exception type whose Message is always the fixed text "Main library can not be deleted".
 */
using System;

namespace Ixtelin.Evnelia.Services.VR
{
    public class MainLibraryCanNotBeDeletedException : Exception
    {
        public override string Message
        {
            get
            {
                return "Main library can not be deleted";
            }
        }
    }
}
