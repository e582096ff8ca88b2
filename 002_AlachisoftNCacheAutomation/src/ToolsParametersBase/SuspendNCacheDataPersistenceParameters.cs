/*
 * Holds the cache name, servers and port for suspending data persistence, matching the resume
 * parameters. Each property is a plain pass-through to its field.
 */
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class SuspendNCacheDataPersistenceParameters : ParameterBase
    {
        private string _servers = string.Empty;
        /// <summary>
        /// -1 until a port is bound, not the 8250 shown as the default in the help text.
        /// </summary>
        private int _port = -1;
        private string _cacheName = string.Empty;

        /// <summary>
        ///  Name of the target cache.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the name of the cache for which cache will be registered. ")]
        [ValidateNotNullOrEmpty]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
        {
            // Required, and taken as the first unnamed PowerShell argument because of Position 0.
            get { return _cacheName; }
            set { _cacheName = value; }
        }

        /// <summary>
        ///  List of server hosting cache.
        /// </summary>
        [CLIArgument("s", "servers", "Specifies a server name where the NCache service is running. The default is the local machine.", null, false)]
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies a server name where the NCache service is running. The default is the local machine.")]
        [ValidateNotNullOrEmpty]
        public string Servers
        {
            // Empty until set, and ValidateNotNullOrEmpty makes PowerShell refuse an empty string;
            // the command-line long name here is servers.
            get { return _servers; }
            set { _servers = value; }
        }

        /// <summary>
        ///  Port at which the corresponding server is listening.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the port on which NCache server is listening. Default port is 8250.")]
        [CLIArgument("p", "port", "Specifies the port on which NCache server is listening. Default port is 8250.", null, false)]
        public int Port
        {
            // Any int is stored as given.
            get { return _port; }
            set { _port = value; }
        }
    }
}
