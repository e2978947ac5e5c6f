// Stand-in for the maker's service client base (Ixtelin.ServiceClientBase.IxtelinClientBase): keeps the pipe to
// a service (m_socket), connects it, reconnects it after restarting the Windows service, and hands what the
// service pushes to OnReceive.
using System;
using System.IO;
using System.ServiceProcess;
using Ixtelin.ServiceCommon;

namespace Ixtelin.ServiceClientBase
{
    public abstract class IxtelinClientBase
    {
        /// <summary>The pipe to the service; request handlers are built on it.</summary>
        protected ClientPipeSocket m_socket;

        private readonly RzServiceType serviceType;

        protected IxtelinClientBase(RzServiceType serviceType, string pipeName)
        {
            this.serviceType = serviceType;
            m_socket = new ClientPipeSocket(pipeName, OnReceive);
        }

        /// <summary>True when the pipe is open, or opens within timeout milliseconds.</summary>
        public bool Connect(int timeout)
        {
            return m_socket.IsConnected || m_socket.Connect(timeout);
        }

        /// <summary>
        /// Returns when the pipe is open. Otherwise restarts the service and tries once more; throws IOException
        /// when that fails too.
        /// </summary>
        public void EnsureConnected(int timeout, string serviceName)
        {
            if (Connect(timeout))
                return;
            RestartService(serviceName);
            if (!Connect(timeout))
                throw new IOException(string.Format("No connection to {0} ({1}) on the pipe {2}.", serviceName, serviceType, m_socket.PipeName));
        }

        /// <summary>Stops and starts the Windows service; a failure (no such service, no rights) is only logged.</summary>
        public void RestartService(string serviceName)
        {
            try
            {
                using (var service = new ServiceController(serviceName))
                {
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    }
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("IxtelinClientBase: could not restart {0}: {1}", serviceName, ex.Message);
            }
        }

        /// <summary>Called on the pipe's reader thread with each message the service pushes.</summary>
        protected virtual void OnReceive(ClientPipeSocket socket, byte[] data)
        {
        }
    }
}
