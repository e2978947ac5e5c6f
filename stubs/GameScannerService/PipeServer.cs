// Stand-in: the service end of the scanner's pipe, a TCP listener on 127.0.0.1 speaking the frames of
// Ixtelin.ServiceCommon.PipeEndpoint. Each request is answered on its connection; Push sends to every client.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ixtelin.ServiceCommon;

namespace Ixtelin.Stubs.GameScannerService
{
    public class PipeServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Func<byte[], byte[]> serve;
        private readonly List<TcpClient> clients = new List<TcpClient>();

        /// <summary>Listens on port (0: a free one); serve turns each request message into its reply.</summary>
        public PipeServer(int port, Func<byte[], byte[]> serve)
        {
            this.serve = serve;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "PipeServer " + Port }.Start();
        }

        public int Port { get; private set; }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                lock (clients)
                    clients.Add(client);
                new Thread(() => ServeClient(client)) { IsBackground = true }.Start();
            }
        }

        private void ServeClient(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                byte kind;
                byte[] request;
                while ((request = PipeEndpoint.ReadMessage(stream, out kind)) != null)
                    PipeEndpoint.WriteMessage(stream, PipeEndpoint.Reply, serve(request));
            }
            catch (Exception)
            {
                // The client went away.
            }
            lock (clients)
                clients.Remove(client);
            client.Close();
        }

        /// <summary>Sends message unasked to every connected client.</summary>
        public void Push(byte[] message)
        {
            TcpClient[] targets;
            lock (clients)
                targets = clients.ToArray();
            foreach (var client in targets)
            {
                try { PipeEndpoint.WriteMessage(client.GetStream(), PipeEndpoint.Push, message); }
                catch (Exception) { }
            }
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (var client in clients)
                    client.Close();
                clients.Clear();
            }
        }
    }
}
