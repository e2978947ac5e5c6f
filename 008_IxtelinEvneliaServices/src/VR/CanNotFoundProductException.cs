/*
 * Exception type whose Message is always the fixed text "Can not found product".
 */
using System;

namespace Ixtelin.Evnelia.Services.VR
{
    public class CanNotFoundProductException : Exception
    {
        public override string Message
        {
            get
            {
                return "Can not found product";
            }
        }
    }
}
