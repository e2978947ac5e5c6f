// Stand-in for CefSharp's Cef (engine start/stop) and CefSettings: no engine runs; Initialize only marks it
// started, and the global cookie manager is an in-memory cookie store.
namespace CefSharp
{
    public enum LogSeverity
    {
        Default = 0
    }

    public class CefSettings
    {
        public string BrowserSubprocessPath { get; set; }

        public string LocalesDirPath { get; set; }

        public string LogFile { get; set; }

        public LogSeverity LogSeverity { get; set; }
    }

    public static class Cef
    {
        private static readonly CookieManager cookieManager = new CookieManager();

        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        /// <summary>The cookie store every browser of the process shares.</summary>
        public static ICookieManager GetGlobalCookieManager()
        {
            return cookieManager;
        }
    }
}
