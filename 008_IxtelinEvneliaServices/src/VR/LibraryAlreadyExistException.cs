/*
 * Exception type whose Message is always the fixed text "library already exist.".
 */
using System;

namespace Ixtelin.Evnelia.Services.VR
{
    public class LibraryAlreadyExistException : Exception
    {
        public override string Message
        {
            get
            {
                return "library already exist.";
            }
        }
    }
}
