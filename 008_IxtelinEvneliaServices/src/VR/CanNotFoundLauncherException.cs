/*
 * Exception type whose Message is always the fixed text "Can not found launcher.".
 */
using System;

namespace Ixtelin.Evnelia.Services.VR
{
    public class CanNotFoundLauncherException : Exception
    {
        public override string Message
        {
            get
            {
                return "Can not found launcher.";
            }
        }
    }
}
