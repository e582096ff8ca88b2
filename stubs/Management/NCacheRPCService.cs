// Stand-in for the client of a cache server's management service: it names a server and hands out
// the cache server stand-in (CacheServer) for it, and for the service's default ports.
using System;

namespace Alachisoft.NCache.Management
{
    /// <summary>
    /// The management service's default ports.
    /// </summary>
    public static class CacheConfigManager
    {
        public const int NCacheTcpPort = 8250;

        public const int HttpPort = 8251;
    }
}

namespace Alachisoft.NCache.Management.ServiceControl
{
    /// <summary>
    /// Reaches the management service of one server.
    /// </summary>
    public class NCacheRPCService : IDisposable
    {
        /// <summary>
        /// An empty name means this machine.
        /// </summary>
        public NCacheRPCService(string server)
        {
            ServerName = string.IsNullOrEmpty(server) ? Environment.MachineName : server;
        }

        public string ServerName { get; set; }

        public long Port { get; set; } = CacheConfigManager.NCacheTcpPort;

        public bool UseTcp { get; set; } = true;

        /// <summary>
        /// Throws a ManagementException when the server cannot be contacted.
        /// </summary>
        public ICacheServer GetCacheServer(TimeSpan timeout)
        {
            return CacheServer.Connect(ServerName);
        }

        public ICacheServer GetCacheServer(TimeSpan timeout, bool tryNextServer)
        {
            return CacheServer.Connect(ServerName);
        }

        public void Dispose()
        {
        }
    }
}
