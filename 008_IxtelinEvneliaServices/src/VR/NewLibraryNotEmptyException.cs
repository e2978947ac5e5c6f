/*
 * Exception type whose Message is always the fixed text "New library must be empty".
 */
using System;

namespace Ixtelin.Evnelia.Services.VR
{
    public class NewLibraryNotEmptyException : Exception
    {
        public override string Message
        {
            get
            {
                return "New library must be empty";
            }
        }
    }
}
