// Stand-in for the client API of the caches: it opens a cache that runs on one of the given
// servers (this machine when none is given) and works on the cache's items in the cache server
// stand-in's state; where the server's security is on, only for the node's administrators and the
// users and groups in the cache's security lists. Inserts are kept until the count is read or the
// cache is disposed, then stored on every server that holds the cache's items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Runtime;
using Alachisoft.NCache.Runtime.Dependencies;
using Alachisoft.NCache.Runtime.Exceptions;
using Alachisoft.NCache.Web.Security;

namespace Alachisoft.NCache.Web.Caching
{
    public static class NCache
    {
        /// <summary>
        /// Opens the cache on the first given server that can be contacted and runs it.
        /// </summary>
        public static Cache InitializeCache(string cacheId, CacheInitParams initParams)
        {
            CacheServerInfo[] servers = initParams?.ServerList ?? new[] { new CacheServerInfo(string.Empty, CacheConfigManager.NCacheTcpPort) };
            foreach (CacheServerInfo server in servers)
            {
                try
                {
                    CacheServer cacheServer = (CacheServer)new NCacheRPCService(server.Name).GetCacheServer(TimeSpan.FromSeconds(30));
                    if (cacheServer.IsRunning(cacheId))
                    {
                        if (cacheServer.IsSecurityEnabled() && !Permits(cacheServer, server.Name, cacheId, initParams?.PrimaryUserCredentials))
                        {
                            throw new SecurityException("The given credentials may not use cache '" + cacheId + "' on this server.");
                        }
                        return new Cache(cacheServer, cacheId);
                    }
                }
                catch (Runtime.Exceptions.ManagementException)
                {
                }
            }
            throw new Exception("No server is available on which cache '" + cacheId + "' runs.");
        }

        /// <summary>
        /// True when the credentials are those of one of the node's administrators, or of a user or
        /// member of a group in the cache's own security lists.
        /// </summary>
        private static bool Permits(CacheServer cacheServer, string server, string cacheId, SecurityParams credentials)
        {
            if (cacheServer.Authorize(EncryptionUtil.Encrypt(credentials?.UserID), EncryptionUtil.Encrypt(credentials?.Password)))
            {
                return true;
            }
            Config.Dom.Security security = cacheServer.GetCacheConfiguration(cacheId).Security;
            return (security.Users ?? new User[0]).Cast<IAdmin>().Concat(security.Groups ?? new Group[0])
                .Any(identity => identity != null && UserVerfication.IsAdmin(identity.DN, server, credentials?.UserID, credentials?.Password));
        }
    }

    /// <summary>
    /// How a client reaches a cache.
    /// </summary>
    public class CacheInitParams
    {
        public SecurityParams PrimaryUserCredentials { get; set; }

        public CacheServerInfo[] ServerList { get; set; }
    }

    /// <summary>
    /// A server by name or IP, and port.
    /// </summary>
    public class CacheServerInfo
    {
        public CacheServerInfo(string name, int port)
        {
            Name = name;
            Port = port;
        }

        public string Name { get; }

        public int Port { get; }
    }

    /// <summary>
    /// An open cache.
    /// </summary>
    public class Cache : IDisposable
    {
        public static readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero;

        private readonly CacheServer _server;
        private readonly string _cacheId;
        private readonly Dictionary<string, StoredItem> _pending = new Dictionary<string, StoredItem>();

        internal Cache(CacheServer server, string cacheId)
        {
            _server = server;
            _cacheId = cacheId;
        }

        /// <summary>
        /// The items that have not expired.
        /// </summary>
        public long Count
        {
            get
            {
                Flush();
                return _server.GetItems(_cacheId).Count;
            }
        }

        public void Insert(string key, object value, CacheDependency dependency, DateTime absoluteExpiration, TimeSpan slidingExpiration, CacheItemPriority priority)
        {
            if (key == null || value == null)
            {
                throw new ArgumentNullException(key == null ? "key" : "value");
            }
            _pending[key] = new StoredItem { Type = value.GetType().FullName, Value = JsonSerializer.SerializeToElement(value, value.GetType()), Expires = absoluteExpiration };
        }

        private void Flush()
        {
            if (_pending.Count > 0)
            {
                _server.StoreItems(_cacheId, _pending);
                _pending.Clear();
            }
        }

        public void Dispose()
        {
            Flush();
        }
    }
}

namespace Alachisoft.NCache.Web.Security
{
    /// <summary>
    /// A client's credentials.
    /// </summary>
    public class SecurityParams
    {
        public SecurityParams(string userId, string password)
        {
            UserID = userId;
            Password = password;
        }

        public string UserID { get; }

        public string Password { get; }
    }
}

namespace Alachisoft.NCache.Runtime
{
    public enum CacheItemPriority
    {
        Default
    }
}

namespace Alachisoft.NCache.Runtime.Dependencies
{
    /// <summary>
    /// What an item depends on; the client stand-in keeps no dependencies.
    /// </summary>
    public class CacheDependency
    {
    }
}
