/*
 * Base for TLS configuration parameters. It holds the target node list and the three communication
 * flags as internal fields, which subclasses expose as switches.
 */
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class TLSConfigurationParameterBase : ParameterBase
    {
        /// <summary>
        /// Internal so subclasses and other code in the assembly can read them directly; the flags
        /// start false, and only Node is exposed here.
        /// </summary>
        internal string _node = string.Empty;
        internal bool _serverToServerTLS = false;
        internal bool _clientServerTLS = false;
        internal bool _bridgeTLS = false;

        /// <summary>
        ///  Specifies the node on which TLS settings will be configured.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies one or more IP addresses of cache servers, cache clients, or bridge nodes where TLS settings will be applied. Provide a comma-separated list of IP addresses to configure TLS settings on the desired nodes. Please ensure that client nodes with NCache installed are included; for NCache clients without installation, use manual configuration.")]
        [ValidateNotNullOrEmpty]
        [CLIArgument("n", "node", "Specifies one or more IP addresses of cache servers, cache clients, or bridge nodes where TLS settings will be applied. Provide a comma-separated list of IP addresses to configure TLS settings on the desired nodes. Please ensure that client nodes with NCache installed are included; for NCache clients without installation, use manual configuration.", false, false)]
        public string Node
        {
            // One comma-separated string of node addresses, stored without splitting or
            // validation.
            get { return _node; }
            set { _node = value; }
        }
    }
}
