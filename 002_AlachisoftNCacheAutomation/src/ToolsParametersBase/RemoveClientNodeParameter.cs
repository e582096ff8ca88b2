/*
 * Holds the options for removing a client node from a cache's registration: the cache name, the
 * client node, and the server and port to contact. Both the PowerShell binder and the command-line
 * parser write the same fields through the paired attributes on each property. CacheName and
 * ClientNode are mandatory, so a PowerShell call cannot bind without both.
 */
using System;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class RemoveClientNodeParameter : ParameterBase
    {
        /// <summary>
        /// Empty until bound; validation on CacheName rejects an empty value under PowerShell.
        /// </summary>
        string _cacheId = String.Empty;
        string _clientNode = String.Empty;
        /// <summary>
        /// -1 sits outside the port range, marking a port the caller did not give.
        /// </summary>
        int _port = -1;
        string _server = String.Empty;
        int _cacheSize = 0;

        /// <summary>
        /// Position 0 and ValueFromPipeline both apply, so the cache name can be typed first
        /// unnamed or piped in as a string.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 0,
                                               Mandatory = true,
                                               ValueFromPipelineByPropertyName = true,
                                               ValueFromPipeline = true,
                                               HelpMessage = "Specifies id of cache registered on the server. The cache with this id is unregistered on the server.")]
        [System.Management.Automation.ValidateNotNullOrEmpty]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
        {
            get { return _cacheId; }
            set { _cacheId = value; }
        }


        /// <summary>
        /// Optional; when not named, the empty string is what callers read back.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies a server name where the NCache service is running. The default is the local machine.")]
        [CLIArgument("s", "server", "Specifies a server name where the NCache service is running and a cache with the specified cache-name is registered. Cache configuration is copied from this server to the destination server. The default is the local machine.", null, false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        /// <summary>
        /// Mandatory but not positional, so it must be named; unlike the optional ClientNode used
        /// when creating a client cache, this command cannot run without it.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = true,
                                               ValueFromPipelineByPropertyName = true,
                                               ValueFromPipeline = false,
                                               HelpMessage = "Specifies a client node (node to be added as client node) where the NCache service is running.")]
        [CLIArgument("", "client-node", "Specifies a client node where the NCache service is running.", null, false)]
        public string ClientNode
        {
            get { return _clientNode; }
            set { _clientNode = value; }
        }


        /// <summary>
        /// Optional; stays -1 when not given.
        /// </summary>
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
    }
}
