/*
 * Binds a listener to port 0 so the OS picks a free loopback port, reads that port, then stops,
 * leaving nothing listening there.
 */
using System.Net;
using System.Net.Sockets;

namespace ProofsAndAlgorithms.Tests
{
    public static class Ports
    {
        /// <summary>
        /// A port on 127.0.0.1 where nothing listens
        /// </summary>
        public static int Free()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
