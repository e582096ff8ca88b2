/*
 * Holds the inputs for deactivating a licence: the key, whether to deactivate offline, and which
 * server and port to reach. Nothing is mandatory. The key starts empty, the port starts at 8250,
 * and the offline switch reads as not present unless given.
 */
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary>
    /// Parameters for deactivating a machine's licence, online or offline.
    /// </summary>
    public class DeactivateNCacheParameters : CommonParametersBase
    {
        /// <summary>
        /// The key is empty by default and is not checked, so an omitted key reaches the reader as
        /// an empty string, not null.
        /// </summary>
        private string _key = string.Empty;
        private string _server = string.Empty;
        /// <summary>
        /// Starts at 8250, the management port; the cmdlet uses it as it is.
        /// </summary>
        private int _port = 8250;

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the license key the machine is activated with.")]
        [CLIArgument("k", "key", "Specifies the license key the machine is activated with.", isFlag: false)]
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// This SwitchParameter auto-property reads as not present when omitted, and deactivation
        /// is then online. When it is given, the help text says a request code is printed instead.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies that the deactivation is done offline: a deactivation request code is printed.")]
        [CLIArgument("od", "offline-deactivate", "Specifies that the deactivation is done offline: a deactivation request code is printed.")]
        public SwitchParameter OfflineDeactivate { get; set; }

        /// <summary>
        ///  Server to deactivate through its service; empty deactivates this machine.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies a server name where the cache service is running. The default is the local machine.")]
        [CLIArgument("s", "server", "Specifies a server name where the cache service is running. The default is the local machine.", isFlag: false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the port on which the cache server is listening. Default port is 8250.")]
        [CLIArgument("p", "port", "Specifies the port on which the cache server is listening. Default port is 8250.", isFlag: false)]
        public int Port
        {
            // No sentinel is used, so an omitted port and an explicit 8250 look alike. Any int
            // binds.
            get { return _port; }
            set { _port = value; }
        }
    }
}
