/*
 * Exception type whose Message is always the fixed text "Product already installed".
 */
using System;

namespace Ixtelin.Evnelia.Services.VR
{
    public class ProductAlreadyInstalledException : Exception
    {
        public override string Message
        {
            get
            {
                return "Product already installed";
            }
        }
    }
}
