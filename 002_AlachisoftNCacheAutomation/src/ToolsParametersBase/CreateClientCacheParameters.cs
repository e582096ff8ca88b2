/*
 * Gathers the settings for creating a client cache in front of an existing clustered cache: the
 * clustered cache name, the client cache name, size, eviction choices, cleanup interval, sync
 * mode, in-process choice and the server to contact. PowerShell attributes and CLIArgument
 * attributes on each property let both the cmdlet binder and the command-line parser write the
 * same fields. Numeric fields start at -1 and strings start empty until an option is bound; the
 * help texts name other defaults that are not assigned in this class. Only CacheName changes its
 * input, by lower-casing it, and DataFormat has no binding attributes at all.
 */
using System;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class CreateClientCacheParameters : ParameterBase
    {

        /// <summary>
        /// Holds the clustered cache name, always stored lower-case because of the CacheName
        /// setter.
        /// </summary>
        string _cacheId = String.Empty;
        string _clientCacheId = String.Empty;
        /// <summary>
        /// -1 is outside the valid port range, so it is never mistaken for a port the caller gave.
        /// </summary>
        int _port = -1;
        string _server = String.Empty;
        /// <summary>
        /// Size in megabytes; -1 until set, not the 1024 the help text names.
        /// </summary>
        long _cacheSize = -1;
        string _evictionPolicy = String.Empty;
        /// <summary>
        /// Decimal so a fractional percentage such as 2.5 can be held; -1 until the caller sets a
        /// ratio.
        /// </summary>
        decimal _ratio = -1;
        string _defPriority = String.Empty;
        string _path = String.Empty;
        /// <summary>
        /// Defaults to false, so optimistic mode is on only when the switch is named.
        /// </summary>
        bool _isOptimistic;
        string _clientNode = string.Empty;
        /// <summary>
        /// Seconds between cleanups; -1 until set, not the 15 the help text names.
        /// </summary>
        int _cleanupInterval = -1;
		/// <summary>
		/// The only boolean here that starts true, so server config updates happen unless
		/// explicitly turned off.
		/// </summary>
		private bool _updateServerConfig = true;
	    /// <summary>
	    /// False by default, so the client cache is out-of-process unless the switch is given.
	    /// </summary>
	    private bool _inProc;
        /// <summary>
        /// Nullable, so null records that no format has been chosen.
        /// </summary>
        private ClientCacheFormat? _clientCacheFormat;

        /// <summary>
        /// ValueFromPipeline is true here, so a plain string piped into the cmdlet binds to
        /// CacheName as well as a piped object with a CacheName property.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 0,
                                                Mandatory = true,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = true,
                                                HelpMessage = "Specifies the clustered cache name. A clustered cache must be specified for creating a client cache.")]
        [System.Management.Automation.ValidateNotNullOrEmpty]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
        {
            // Returns the lower-cased value stored by the setter, not what the caller typed.
            get { return _cacheId; }
            // ToLower uses the current culture, so 'MyCache' and 'MYCACHE' are both stored as
            // 'mycache'. In PowerShell, ValidateNotNullOrEmpty rejects null or empty input before
            // this runs; a null assigned directly would throw a NullReferenceException here.
            set { _cacheId = value.ToLower(); }
        }

        /// <summary>
        /// The CLI short name is the empty string, so on the command line this option is reached
        /// only by its long name 'path'.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                               ValueFromPipelineByPropertyName = true,
                                               ValueFromPipeline = false,
                                               HelpMessage = "Specifies the path of the cache source config which will be configured.")]
        [CLIArgument("", "path", "Specifies the path of the cache source config which will be configured.", isFlag: false)]
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies a server name where the NCache service is running. The default is the local machine.")]
        [CLIArgument("s", "server", "Specifies a server name where the NCache service is running. The default is the local machine.", isFlag: false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        [System.Management.Automation.Parameter(Mandatory = false,
                                               ValueFromPipelineByPropertyName = true,
                                               ValueFromPipeline = false,
                                               HelpMessage = "Specifies the name or Id of Client Cache.")]
        [CLIArgument("ccn", "client-cache-name", "Specifies the name or Id of Client Cache.", isFlag: false)]
        public string ClientCacheName
        {
            get { return _clientCacheId; }
            set { _clientCacheId = value; }
        }

        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the port on which NCache server is listening. Default port is 8250.")]
        [CLIArgument("p", "port", "Specifies the port on which NCache server is listening. Default port is 8250.", isFlag: false)]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>
        /// A long, so sizes above int range can be held; stored as given with no check.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                               ValueFromPipelineByPropertyName = true,
                                               ValueFromPipeline = false,
                                               HelpMessage = "Specifies the size(MB) of the cache to be created, default size is 1024 MB.")]
        [CLIArgument("", "size", "Specifies the cache size (MB) allocated to the client cache. Default value is 1024 MB.", isFlag: false)]
        public long Size
        {
            get { return _cacheSize; }
            set { _cacheSize = value; }
        }

        /// <summary>
        /// Stored as a free string; the listed values (Priority, LFU, LRU) are not enforced here,
        /// so any text, in any case, is kept and an unset policy stays empty.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the eviction policy for cache items. Cached items will be cleaned from " +
                                                              "the cache according to the specified policy if the cache reaches its " +
                                                              "limit. Possible values are" +
                                                              "\n\ti.   Priority" +
                                                              "\n\tii.  LFU" +
                                                              "\n\tiii. LRU (default)")]
        [CLIArgument("ep", "eviction-policy", "Specifies the eviction policy for cache items. Cached items will be cleaned from " +
                                               "the cache according to the specified policy if the cache reaches its " +
                                               "limit. Possible values are" +
                                               "\n\ti.   Priority" +
                                               "\n\tii.  LFU" +
                                               "\n\tiii. LRU (default)", isFlag: false)]
        public string EvictionPolicy
        {
            get { return _evictionPolicy; }
            set { _evictionPolicy = value; }
        }

        /// <summary>
        /// Percentage stored unchecked; a value like 150 or -3 is kept as given.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the eviction ratio (Percentage) for cache items. Cached items will be cleaned from " +
                                                              "the cache according to the specified ratio if the cache reaches its " +
                                                              "limit. Default value is 5 (percent) ")]
        [CLIArgument("er", "eviction-ratio", "Specifies the eviction ratio (Percentage) for cache items. Cached items will be cleaned from " +
                                              "the cache according to the specified ratio if the cache reaches its " +
                                              "limit. Default value is 5 (percent) ", isFlag: false)]
        public decimal EvictionRatio
        {
            get { return _ratio; }
            set { _ratio = value; }
        }

        /// <summary>
        /// Like EvictionPolicy, the listed priority names are not checked here; the string is kept
        /// verbatim.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the default priority in case of priority based eviction policy is selected. Possible values are" +
                                                              "\n\ti.\thigh" +
                                                              "\n\tii.\tabovenormal" +
                                                              "\n\tiii.\tnormal (default)" +
                                                              "\n\tiv.\tbelownormal" +
                                                              "\n\tv.\tlow")]
        [CLIArgument("dp", "default-priority", "Specifies the default priority in case of priority based eviction policy is selected. Possible values are" +
                                                "\n\ti.\thigh" +
                                                "\n\tii.\tabovenormal" +
                                                "\n\tiii.\tnormal (default)" +
                                                "\n\tiv.\tbelownormal" +
                                                "\n\tv.\tlow", isFlag: false)]
        public string DefaultPriority
        {
            get { return _defPriority; }
            set { _defPriority = value; }
        }

        /// <summary>
        /// The getter turns the stored bool into a SwitchParameter and the setter turns it back
        /// through SwitchParameter's implicit bool conversion, so naming -Optimistic stores true
        /// and leaving it out keeps false.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies if optimistic Client Cache Synchronization Mode should be enabled.")]
        [CLIArgument("o", "optimistic", "Specifies if optimistic Client Cache Synchronization Mode should be enabled.", isFlag: false)]
        public System.Management.Automation.SwitchParameter Optimistic
        {
            get { return _isOptimistic; }
            set { _isOptimistic = value; }
        }


        /// <summary>
        /// Optional here, and it has no short CLI name, only 'client-node'.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies a client node which is registered with the Cluster Cache.")]
        [CLIArgument("", "client-node", "Specifies a client node which is registered with the Cluster Cache.", isFlag: false)]
        public string ClientNode
        {
            get { return _clientNode; }
            set { _clientNode = value; }
        }

        /// <summary>
        /// Integer seconds stored without a lower bound check.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the time interval (seconds) after which cache cleanup is called. Default clean-interval is 15 (seconds)")]
        [CLIArgument("ci", "cleanup-interval", "Specifies the time interval (seconds) after which cache cleanup is called. Default clean-interval is 15 (seconds)", isFlag: false)]
        public int CleanupInterval
        {
            get { return _cleanupInterval; }
            set { _cleanupInterval = value; }
        }

	    /// <summary>
	    /// Because the field already starts true, simply naming the switch changes nothing; only an
	    /// explicit -UpdateServerConfig:$false stores false.
	    /// </summary>
	    [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies whether to update the client-nodes sections of server node(s) of the specified cluster. The default value is true. (Useful when cluster nodes and clients are in different networks)")]
        [CLIArgument("usc", "update-server-config", "Specifies whether to update the client-nodes sections of server node(s) of the specified cluster. The default value is true. (Useful when cluster nodes and clients are in different networks)", isFlag: false)]
        public System.Management.Automation.SwitchParameter UpdateServerConfig
        {
            get { return _updateServerConfig; }
            set { _updateServerConfig = value; }
        }

        /// <summary>
        /// Naming the switch stores true through the implicit conversion; absent, the field's false
        /// default means out-of-process.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
            ValueFromPipelineByPropertyName = true,
            ValueFromPipeline = false,
            HelpMessage = " Specifies whether the client cache is inProc or outProc. Default value is outProc")]
        [CLIArgument("i", "inproc", " Specifies whether the client cache is inProc or outProc. Default value is outProc", isFlag: false)]
        public System.Management.Automation.SwitchParameter InProc
        {
            get { return _inProc; }
            set { _inProc = value; }
        }

	    /// <summary>
	    /// Has no Parameter or CLIArgument attribute, so PowerShell binding never sets it; it stays
	    /// null until code assigns a ClientCacheFormat.
	    /// </summary>
	    public ClientCacheFormat? DataFormat
	    {
		    get { return _clientCacheFormat; }
		    set { _clientCacheFormat = value; }
	    }
	}
}
