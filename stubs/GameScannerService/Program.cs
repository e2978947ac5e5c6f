// Stand-in: runs the stand-in game scanner service until killed. Arguments: [data folder] [port]; the port
// otherwise comes from the pipe's setting (see Ixtelin.ServiceCommon.PipeEndpoint).
using System;
using System.IO;
using System.Threading;

namespace Ixtelin.Stubs.GameScannerService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dataDirectory = args.Length > 0 ? args[0]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ixtelin", "GameScanner");
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            using (var service = new GameScannerService(dataDirectory, null, port).Start())
            {
                Console.WriteLine("Stand-in game scanner service on 127.0.0.1:" + service.Port + " (data in " + dataDirectory + ")");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
