/*
 * Exception type whose Message is always the fixed text "Install conflict".
 */
using System;

namespace Ixtelin.Evnelia.Services.VR
{
    public class InstallConflictException : Exception
    {
        public override string Message
        {
            get
            {
                return "Install conflict";
            }
        }
    }
}
