// Stand-in for a cache's configuration as the cache server keeps it: name, store, settings and
// deployment. The cache server stand-in keeps one per cache in each server's state file, and
// ConfigurationBuilder reads the same classes from an XML configuration file.
using System.Collections.Generic;
using System.Linq;
using Alachisoft.NCache.Common.Net;
using Alachisoft.NCache.Config.Dom;

namespace Alachisoft.NCache.Config.NewDom
{
    /// <summary>
    /// One cache's configuration.
    /// </summary>
    public class CacheServerConfig
    {
        public string Name { get; set; }

        /// <summary>
        /// "distributed-cache" unless the cache is a persistence cache ("distributed-cache-persistence").
        /// </summary>
        public string Store { get; set; } = "distributed-cache";

        public string ConfigID { get; set; }

        public long ConfigVersion { get; set; }

        public CacheServerConfigSetting CacheSettings { get; set; } = new CacheServerConfigSetting();

        /// <summary>
        /// The nodes of a clustered cache; null for a local cache.
        /// </summary>
        public CacheDeployment CacheDeployment { get; set; }
    }

    /// <summary>
    /// A cache's settings.
    /// </summary>
    public class CacheServerConfigSetting
    {
        public CacheTopology CacheTopology { get; set; } = new CacheTopology();

        /// <summary>
        /// The topology's cache type: local-cache, clustered-cache or client-cache.
        /// </summary>
        public string CacheType
        {
            get { return CacheTopology?.CacheType; }
        }

        public bool InProc { get; set; }

        public bool AutoStartCacheOnServiceStartup { get; set; }

        public string ClientCacheFormat { get; set; }

        public string SerializationFormatter { get; set; }

        public PerfCounters PerfCounters { get; set; }

        public Storage Storage { get; set; }

        public EvictionPolicy EvictionPolicy { get; set; }

        public Cleanup Cleanup { get; set; }

        public ClientCacheSettings ClientCacheSettings { get; set; }

        public CacheLoader CacheLoader { get; set; }

        public Security Security { get; set; }

        public CacheDataPersistence DataPersistence { get; set; }

        public Encryption Encryption { get; set; }
    }

    /// <summary>
    /// The topology (local-cache, replicated, partitioned...) and the cache type it makes.
    /// </summary>
    public class CacheTopology
    {
        private string _cacheType;

        public string Topology { get; set; } = "local-cache";

        /// <summary>
        /// local-cache for the local topology, clustered-cache for the others, unless set.
        /// </summary>
        public string CacheType
        {
            get { return _cacheType ?? (Topology == "local-cache" ? "local-cache" : "clustered-cache"); }
            set { _cacheType = value; }
        }
    }

    /// <summary>
    /// The persistence settings of a persistence cache.
    /// </summary>
    public class CacheDataPersistence
    {
    }

    /// <summary>
    /// The cache's encryption settings.
    /// </summary>
    public class Encryption
    {
        public bool Enabled { get; set; }

        public string Key { get; set; }

        public string Provider { get; set; }
    }

    /// <summary>
    /// The server nodes and client nodes of a clustered cache.
    /// </summary>
    public class CacheDeployment
    {
        public long DeploymentVersion { get; set; }

        public ServerNodes Servers { get; set; } = new ServerNodes();

        public ClientNodes ClientNodes { get; set; }
    }

    /// <summary>
    /// The cluster's server nodes by name or IP.
    /// </summary>
    public class ServerNodes
    {
        public List<string> Nodes { get; set; } = new List<string>();

        public List<Address> GetAllConfiguredNodes()
        {
            return Nodes.Select(n => new Address(n, 0)).ToList();
        }
    }

    /// <summary>
    /// The cluster's client nodes and the client cache bound to them.
    /// </summary>
    public class ClientNodes
    {
        public string ClientCacheId { get; set; }

        public List<ClientNode> Nodes { get; set; } = new List<ClientNode>();

        public List<ClientNode> NodesList
        {
            get { return Nodes; }
        }
    }
}
