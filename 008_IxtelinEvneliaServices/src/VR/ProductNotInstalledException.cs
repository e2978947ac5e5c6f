/*
 * Exception type whose Message is always the fixed text "Product not installed".
 */
using System;

namespace Ixtelin.Evnelia.Services.VR
{
    public class ProductNotInstalledException : Exception
    {
        public override string Message
        {
            get
            {
                return "Product not installed";
            }
        }
    }
}
