// Stand-in for the maker's client pipe (Ixtelin.ServiceClientBase.ClientPipeSocket): one connection to a
// service's pipe, over TCP on 127.0.0.1 (see PipeEndpoint). A request waits for the service's reply; what the
// service sends unasked goes to the receive callback, on the socket's reader thread.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ixtelin.ServiceCommon;

namespace Ixtelin.ServiceClientBase
{
    public class ClientPipeSocket : IDisposable
    {
        /// <summary>How long a request waits for its reply, in milliseconds.</summary>
        public const int ReplyTimeout = 10000;

        private readonly Action<ClientPipeSocket, byte[]> onReceive;
        private readonly object requestLock = new object();
        private readonly object replyLock = new object();
        private TcpClient client;
        private NetworkStream stream;
        private byte[] reply;

        public ClientPipeSocket(string pipeName, Action<ClientPipeSocket, byte[]> onReceive)
        {
            PipeName = pipeName;
            this.onReceive = onReceive;
        }

        public string PipeName { get; private set; }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Opens the pipe, waiting up to timeout milliseconds for the service to be listening, as a pipe client
        /// waits for its pipe to exist. False when it never was.
        /// </summary>
        public bool Connect(int timeout)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeout);
            while (true)
            {
                var tcp = new TcpClient();
                try
                {
                    tcp.Connect(IPAddress.Loopback, PipeEndpoint.GetPort(PipeName));
                    Close();
                    client = tcp;
                    stream = tcp.GetStream();
                    IsConnected = true;
                    new Thread(ReadLoop) { IsBackground = true, Name = "ClientPipeSocket " + PipeName }.Start(stream);
                    return true;
                }
                catch (SocketException)
                {
                    tcp.Close();
                    if (DateTime.UtcNow >= end)
                        return false;
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>Sends one message and returns the service's reply to it.</summary>
        public byte[] Request(byte[] message)
        {
            lock (requestLock)
            {
                NetworkStream current = stream;
                if (!IsConnected || current == null)
                    throw new IOException("The pipe " + PipeName + " is not connected.");
                lock (replyLock)
                    reply = null;
                try
                {
                    PipeEndpoint.WriteMessage(current, PipeEndpoint.Reply, message);
                }
                catch (Exception)
                {
                    Close();
                    throw;
                }
                lock (replyLock)
                {
                    DateTime end = DateTime.UtcNow.AddMilliseconds(ReplyTimeout);
                    while (reply == null && IsConnected && stream == current)
                    {
                        int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                        if (left <= 0)
                            throw new TimeoutException("No reply on the pipe " + PipeName + ".");
                        Monitor.Wait(replyLock, left);
                    }
                    if (reply == null)
                        throw new IOException("The pipe " + PipeName + " was closed.");
                    byte[] result = reply;
                    reply = null;
                    return result;
                }
            }
        }

        private void ReadLoop(object state)
        {
            var own = (NetworkStream)state;
            try
            {
                byte kind;
                byte[] message;
                while ((message = PipeEndpoint.ReadMessage(own, out kind)) != null)
                {
                    if (kind == PipeEndpoint.Push)
                    {
                        try { onReceive(this, message); }
                        catch (Exception ex) { Console.WriteLine("ClientPipeSocket: receive handler failed: " + ex.Message); }
                        continue;
                    }
                    lock (replyLock)
                    {
                        reply = message;
                        Monitor.PulseAll(replyLock);
                    }
                }
            }
            catch (Exception)
            {
                // The connection broke: handled as a close below.
            }
            lock (replyLock)
            {
                if (stream == own)
                    IsConnected = false;
                Monitor.PulseAll(replyLock);
            }
        }

        public void Close()
        {
            lock (replyLock)
            {
                IsConnected = false;
                if (client != null)
                    client.Close();
                client = null;
                stream = null;
                Monitor.PulseAll(replyLock);
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
