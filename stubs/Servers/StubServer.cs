// Stand-in: one HttpListener program on 127.0.0.1 that plays the remote servers this program talks to
// (store, cloud drives, social networks, vendor cloud, licence, telemetry, client manager, VR).
// Each area is a class implementing IStubArea; the server finds them all by reflection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Ixtelin.Stubs.Servers
{
    /// <summary>One area of the stand-in server: answers the requests it knows, leaves the others.</summary>
    public interface IStubArea
    {
        /// <summary>Returns true when the request was answered.</summary>
        bool Handle(HttpListenerContext context, StubServer server);
    }

    public class StubServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<IStubArea> areas;
        private Thread thread;

        /// <summary>Folder where areas keep what they store (files, uploads); a new temp folder per server.</summary>
        public string DataDirectory { get; private set; }

        public int Port { get; private set; }

        /// <summary>http://127.0.0.1:port/ (with the trailing slash).</summary>
        public string BaseAddress { get { return "http://127.0.0.1:" + Port + "/"; } }

        public StubServer(int port = 0)
        {
            Port = port == 0 ? FreePort() : port;
            DataDirectory = Path.Combine(Path.GetTempPath(), "ixtelin-stub-" + Port + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDirectory);
            areas = typeof(StubServer).Assembly.GetTypes()
                .Where(t => typeof(IStubArea).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                .Select(t => (IStubArea)Activator.CreateInstance(t)).ToList();
        }

        /// <summary>The area instance of the given type, to look at or prepare what it stores.</summary>
        public T Area<T>() where T : IStubArea
        {
            return areas.OfType<T>().First();
        }

        public StubServer Start()
        {
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true };
            thread.Start();
            return this;
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                if (!areas.Any(a => a.Handle(context, this)))
                    Write(context, 404, "text/plain", "no stand-in answers " + context.Request.Url.PathAndQuery);
            }
            catch (Exception e)
            {
                try { Write(context, 500, "text/plain", e.ToString()); } catch (Exception) { }
            }
        }

        /// <summary>Writes a whole answer and closes the response.</summary>
        public static void Write(HttpListenerContext context, int status, string contentType, string body)
        {
            Write(context, status, contentType, Encoding.UTF8.GetBytes(body ?? ""));
        }

        public static void Write(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.OutputStream.Close();
        }

        /// <summary>Reads the request body as text.</summary>
        public static string ReadBody(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding ?? Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }
    }
}
