// Stand-in for a node's client configuration: the caches that the node's clients use, each with
// the client cache bound to it. The cache server stand-in keeps one in each server's state file.
using System.Collections.Generic;

namespace Alachisoft.NCache.Management.ClientConfiguration.Dom
{
    /// <summary>
    /// A node's client configuration, by cache name.
    /// </summary>
    public class ClientConfiguration
    {
        public Dictionary<string, CacheConfiguration> CacheConfigurationsMap { get; set; } = new Dictionary<string, CacheConfiguration>();
    }

    /// <summary>
    /// How a node's clients use one cache.
    /// </summary>
    public class CacheConfiguration
    {
        public string ClientCacheId { get; set; }

        public bool ClientCacheIsOptimistic { get; set; }
    }
}
