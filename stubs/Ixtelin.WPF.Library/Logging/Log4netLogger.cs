// Stand-in for Ixtelin.WPF.Library's Log4netLogger: the program's log, written through log4net (configured by the host, else silent).
using log4net;

namespace Ixtelin.WPF.Library.Logging
{
    public sealed class Log4netLogger : Singleton<Log4netLogger>
    {
        private readonly ILog _log;

        private Log4netLogger()
        {
            _log = LogManager.GetLogger(typeof(Log4netLogger));
        }

        public void LogInfo(string message)
        {
            _log.Info(message);
        }

        public void LogInfo(string format, params object[] args)
        {
            _log.InfoFormat(format, args);
        }

        public void LogError(string message)
        {
            _log.Error(message);
        }
    }
}
