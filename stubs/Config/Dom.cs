// Stand-in for the parts of a cache's configuration that the older configuration classes hold
// (storage, eviction, cleanup, client cache, client nodes, cache loader), and for the older
// configuration of a cache, of which only its security lists are read. The security lists
// themselves (Security) are in stubs/Security.
using Alachisoft.NCache.Common.Enum;

namespace Alachisoft.NCache.Config.Dom
{
    /// <summary>
    /// A cache's configuration in the older form.
    /// </summary>
    public class CacheServerConfig
    {
        public Security Security { get; set; }
    }

    public class PerfCounters
    {
        public bool Enabled { get; set; }
    }

    public class Storage
    {
        public string Type { get; set; }

        /// <summary>
        /// In MB.
        /// </summary>
        public long Size { get; set; }
    }

    public class EvictionPolicy
    {
        public bool Enabled { get; set; }

        public string Policy { get; set; }

        public decimal EvictionRatio { get; set; }

        public string DefaultPriority { get; set; }
    }

    public class Cleanup
    {
        /// <summary>
        /// In seconds.
        /// </summary>
        public int Interval { get; set; }
    }

    /// <summary>
    /// The settings of a client cache: the clustered cache it fronts.
    /// </summary>
    public class ClientCacheSettings
    {
        public string ServerCache { get; set; }
    }

    /// <summary>
    /// A client node of a clustered cache.
    /// </summary>
    public class ClientNode
    {
        public string Name { get; set; }

        public ClientNodeStatus Status { get; set; }
    }

    /// <summary>
    /// The loader that fills a cache when it starts, and the datasets it refreshes.
    /// </summary>
    public class CacheLoader
    {
        public bool Enabled { get; set; }

        public int Retries { get; set; }

        public int RetryInterval { get; set; }

        public int RefresherInterval { get; set; }

        public bool RefreshOnEvent { get; set; }

        public ProviderAssembly Provider { get; set; }

        public Parameter[] Parameters { get; set; }

        public LoaderTags Tags { get; set; }
    }

    /// <summary>
    /// The class and assembly of a provider.
    /// </summary>
    public class ProviderAssembly
    {
        public string ClassName { get; set; }

        public string AssemblyName { get; set; }

        public string FullProviderName { get; set; }
    }

    /// <summary>
    /// A provider parameter.
    /// </summary>
    public class Parameter
    {
        public string Name { get; set; }

        public string ParamValue { get; set; }
    }

    /// <summary>
    /// The datasets of a loader.
    /// </summary>
    public class LoaderTags
    {
        public LoaderTag[] DistributionHints { get; set; }
    }

    public class LoaderTag
    {
        public string Name { get; set; }
    }
}

namespace Alachisoft.NCache.Common.Enum
{
    /// <summary>
    /// Whether a client node has the cluster's client cache registered.
    /// </summary>
    public enum ClientNodeStatus
    {
        Unregistered,
        Registered
    }
}
