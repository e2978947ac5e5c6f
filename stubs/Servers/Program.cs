// Stand-in: starts the stand-in servers on 127.0.0.1 (port from the first argument, default 18080) until Enter or kill.
using System;
using System.Threading;

namespace Ixtelin.Stubs.Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            using (var server = new StubServer(port).Start())
            {
                // The program's own app keys (ConstantResource's Twitter, Facebook and Google values).
                server.Area<Sns.TwitterArea>().RegisterApp("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
                server.Area<Sns.FacebookArea>().RegisterApp("YOUR_FACEBOOK_APP_ID");
                server.Area<Sns.YoutubeArea>().RegisterClient("YOUR_GOOGLE_CLIENT_ID", "YOUR_GOOGLE_CLIENT_SECRET");
                server.Area<VRArea>().Seed(server);
                Console.WriteLine("Stand-in servers at " + server.BaseAddress + " (data in " + server.DataDirectory + ")");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
