/*
 * Exception type whose Message is always the fixed text "library has contents installed yet", with
 * no other data.
 */
using System;

namespace Ixtelin.Evnelia.Services.VR
{
    /// <summary>
    /// 库还有内容未装
    /// </summary>
    public class LibraryHasContentsInstalledYetException : Exception
    {
        public override string Message
        {
            get
            {
                return "library has contents installed yet";
            }
        }
    }
}
