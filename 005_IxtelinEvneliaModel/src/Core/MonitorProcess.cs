
/*
 * Record of a process ID and path as strings, plus an integer Startup.
 */
namespace Ixtelin.Evnelia.Model.Core
{
    public class MonitorProcess
    {
        public string Pid { get; set; }
        public string Path { get; set; }
        public int Startup { get; set; }

    }
}
