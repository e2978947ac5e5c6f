/*
 * Marks for deletion, during a CefSharp cookie walk, each cookie whose domain or path contains the
 * Key text; with Key null or empty it ends the walk at once and deletes nothing.
 */
using CefSharp;
using System;
using System.Linq;

namespace Ixtelin.CloudDrive.ToolKit
{
    public class DeleteCookieVisitor : ICookieVisitor
    {
        public string Key { get; set; }

        public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            var key = Key;
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            // A missing domain or path counts as empty text, so it never matches.
            if ((cookie.Domain ?? string.Empty).Contains(key) || (cookie.Path ?? string.Empty).Contains(key))
            {
                deleteCookie = true;
                return true;
            }

            // false would stop the visit here, leaving the later cookies of the key
            return true;
        }
    }

}
