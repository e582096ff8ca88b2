// Stand-in for a node's network address. A name resolves as the cache server stand-in expects: an
// IP stays as it is; empty, "localhost" and this machine's name are 127.0.0.1; any other name is
// looked up, and kept unresolved when the lookup fails.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Alachisoft.NCache.Common.Net
{
    /// <summary>
    /// A host's IP address and port.
    /// </summary>
    public class Address
    {
        public Address(string host, int port)
        {
            Host = host;
            Port = port;
            IpAddress = Resolve(host);
        }

        /// <summary>
        /// The name as given.
        /// </summary>
        public string Host { get; }

        public int Port { get; }

        /// <summary>
        /// Null when the name cannot be resolved.
        /// </summary>
        public IPAddress IpAddress { get; }

        private static IPAddress Resolve(string host)
        {
            host = (host ?? string.Empty).Trim();
            if (IPAddress.TryParse(host, out IPAddress ip))
            {
                return ip;
            }
            if (host.Length == 0 || host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                return IPAddress.Loopback;
            }
            try
            {
                return Dns.GetHostAddresses(host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }
}
