/*
 * Exception type whose Message is always the fixed text "Bussy".
 */
using System;

namespace Ixtelin.Evnelia.Services.VR
{
    public class BussyException : Exception
    {
        public override string Message
        {
            get
            {
                return "Bussy";
            }
        }
    }
}
