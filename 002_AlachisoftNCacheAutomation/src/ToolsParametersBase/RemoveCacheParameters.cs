/*
 * Holds the options for removing a registered cache: its name, the server and port to contact, a
 * force switch and a graceful-stop flag. Name, Server, Port and Force are exposed to both
 * PowerShell binding and the command-line parser, while GracefulStop is only reachable from code.
 * Each property reads and writes its field directly.
 */
using System;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class RemoveCacheParameters : ParameterBase
    {
        string _cacheId = String.Empty;
        /// <summary>
        /// -1 is outside the valid port range, so an unset port can be told apart from a real one.
        /// </summary>
        int _port = -1;
        string _server = String.Empty;
        /// <summary>
        /// Starts false and only code can change it, since its property has no binding attributes.
        /// </summary>
        bool isGracefulStop;
        private bool _force;


        /// <summary>
        /// ValueFromPipeline lets a piped string bind to Name, and Position 0 lets it be the first
        /// unnamed argument; empty names are rejected by validation.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 0,
                                                Mandatory = true,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = true,
                                                HelpMessage = " Specifies name of Clustered Cache to be removed.Cache must exist on source server.")]
        [System.Management.Automation.ValidateNotNullOrEmpty]
        [CLIArgument("n", "name", "Specifies the name of the cache.", false, true)]
        public string Name
        {
            get { return _cacheId; }
            set { _cacheId = value; }
        }


        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies a server name where the NCache service is running. The default is the local machine.")]
        [CLIArgument("s", "server", "Specifies a server name where the NCache service is running. The default is the local machine.", null, false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        [System.Management.Automation.Parameter(Mandatory = false,
                                               ValueFromPipelineByPropertyName = true,
                                               ValueFromPipeline = false,
                                               HelpMessage = "Specifies the port on which NCache server is listening. Default port is 8250.")]
        [CLIArgument("p", "port", "Specifies the port on which NCache server is listening. Default port is 8250.", null, false)]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>
        /// Carries no Parameter or CLIArgument attribute, so neither binder fills it; it stays
        /// false unless code sets it.
        /// </summary>
        public bool GracefulStop
        {
            get { return isGracefulStop; }
            set { isGracefulStop = value; }
        }

        /// <summary>
        /// Starts false; naming -Force stores true through SwitchParameter's implicit bool
        /// conversion.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies forceful removal of a registered cache.")]
        [CLIArgument("f", "force", "Specifies forceful removal of a registered cache.", null, false)]
        public System.Management.Automation.SwitchParameter Force
        {
            get { return _force; }
            set { _force = value; }
        }
    }
}
