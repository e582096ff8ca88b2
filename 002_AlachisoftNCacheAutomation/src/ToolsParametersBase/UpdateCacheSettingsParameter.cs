/*
 * Holds what a cmdlet needs to change one cache setting: the cache, the setting, its new value and
 * the servers to contact. Each property can be bound by PowerShell through its Parameter
 * attribute, or filled from command-line options through its CLIArgument attribute. CacheName is
 * the only positional argument and can come from the pipeline. The properties only store and
 * return their backing fields.
 */
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary>
    /// Parameters for changing one setting in a cache's configuration.
    /// </summary>
    public class UpdateCacheSettingsParameter : ParameterBase
    {
        private string _cacheName = string.Empty;
        private string _server = string.Empty;
        /// <summary>
        /// Name and Value stay null until given, which the cmdlet reports as missing.
        /// </summary>
        private CacheSettingsParam? _name;
        private string _value;

        /// <summary>
        ///  Name of the target cache.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the name of the cache whose setting is changed.")]
        [ValidateNotNullOrEmpty]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
        {
            get { return _cacheName; }
            set { _cacheName = value; }
        }

        /// <summary>
        /// Nullable, so an omitted option stays null instead of silently becoming AutoStart, the
        /// enum's zero value. Its underlying type is no bool, so "-n" takes a value.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the setting to change. Valid value is \"AutoStart\".")]
        [CLIArgument("n", "name", "Specifies the setting to change. Valid value is \"AutoStart\".", null, false)]
        public CacheSettingsParam? Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Kept as text whatever the setting; for AutoStart it is "true" or "false". Nothing here
        /// parses or checks it.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the new value of the setting, \"true\" or \"false\" for AutoStart.")]
        [CLIArgument("v", "value", "Specifies the new value of the setting, \"true\" or \"false\" for AutoStart.", null, false)]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        ///  Comma-separated IPs of the cache's servers; the first one is contacted.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the IPs of the cache servers, separated by commas e.g. 203.0.113.10,203.0.113.9. The first one is contacted. The default is the local machine.")]
        [CLIArgument("s", "server", "Specifies the IPs of the cache servers, separated by commas e.g. 203.0.113.10,203.0.113.9. The first one is contacted. The default is the local machine.", null, false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }
    }
}
