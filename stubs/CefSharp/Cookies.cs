// Stand-in for CefSharp's cookie API: Cookie, ICookieVisitor, ICookieManager, and an in-memory store behind
// Cef.GetGlobalCookieManager (set cookies are kept; a visitor sees each one and may delete it).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    public class Cookie
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Domain { get; set; }

        public string Path { get; set; }

        public DateTime? Expires { get; set; }
    }

    public interface ICookieVisitor
    {
        /// <summary>Called once per cookie; set deleteCookie to delete it; return false to stop visiting.</summary>
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public interface ICookieManager
    {
        Task<bool> SetCookieAsync(string url, Cookie cookie);

        bool VisitAllCookies(ICookieVisitor visitor);
    }

    internal class CookieManager : ICookieManager
    {
        private readonly List<Cookie> cookies = new List<Cookie>();

        public Task<bool> SetCookieAsync(string url, Cookie cookie)
        {
            lock (cookies)
            {
                if (string.IsNullOrEmpty(cookie.Domain))
                    cookie.Domain = new Uri(url).Host;
                cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain && c.Path == cookie.Path);
                cookies.Add(cookie);
            }
            return Task.FromResult(true);
        }

        public bool VisitAllCookies(ICookieVisitor visitor)
        {
            List<Cookie> all;
            lock (cookies)
                all = new List<Cookie>(cookies);
            for (int i = 0; i < all.Count; i++)
            {
                bool delete = false;
                bool goOn = visitor.Visit(all[i], i, all.Count, ref delete);
                if (delete)
                    lock (cookies)
                        cookies.Remove(all[i]);
                if (!goOn)
                    break;
            }
            return true;
        }
    }
}
