using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Management;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary>
    /// Shared base for the security cmdlets: the servers to change and the administrator who
    /// changes them.
    /// </summary>
    public class SecurityParametersBase : CommonParametersBase
    {
        /// <summary>
        /// Starts empty, which the cmdlets report as a missing server.
        /// </summary>
        private string _server = string.Empty;
        /// <summary>
        /// Starts at 8250, the management port; the cmdlets use it as it is.
        /// </summary>
        private int _port = CacheConfigManager.NCacheTcpPort;

        /// <summary>
        ///  Comma-separated names or IPs of the servers whose security is changed.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies one or more server names or IPs where the cache service is running, separated by commas e.g. 203.0.113.10,203.0.113.9")]
        [CLIArgument("s", "server", "Specifies one or more server names or IPs where the cache service is running, separated by commas e.g. 203.0.113.10,203.0.113.9", isFlag: false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        /// <summary>
        ///  Port at which the servers listen for management commands.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the port on which the cache server is listening. Default port is 8250.")]
        [CLIArgument("p", "port", "Specifies the port on which the cache server is listening. Default port is 8250.", isFlag: false)]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>
        ///  Credentials of an administrator of the servers. Null until given.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the credentials of an administrator of the cache servers. The user-id must be the active directory user-id prefixed with the domain name, and the password the active directory password.")]
        [ValidateNotNullOrEmpty]
        [Credential]
        public PSCredential AdminCredentials { get; set; }
    }
}
