/*
 * Holds the options for asking a cache for its item count: the cache name and the server or
 * servers to query. Both properties serve PowerShell binding and the command-line parser through
 * their attributes and store values unchanged.
 */
using System;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class GetCacheCountParameters : ParameterBase
    {
        string _userId = String.Empty;
        string _password = String.Empty;
        string _server = String.Empty;
        string _cacheId = "";

        [System.Management.Automation.Parameter(Position = 0,
                                                Mandatory = true,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the name of the cache.")]
        [CLIArgument("n", "name", "Specifies the name of the cache.", false, true)]
        public string Name
        {
            // Mandatory and at Position 0, so the first unnamed argument binds here.
            get { return _cacheId; }
            set { _cacheId = value; }
        }


        /// <summary>
        /// The help text allows a comma-separated list such as 'srv1,srv2', but the whole string is
        /// stored unsplit. ValidateNotNullOrEmpty rejects an empty value under PowerShell, while
        /// the field itself starts empty when the option is absent.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = true,
                                                HelpMessage = "Specifies one or more server name(s) where the NCache service is running. The default is the local machine. Note: , separated server names are to be specified in case of multiple servers.")]
        [System.Management.Automation.ValidateNotNullOrEmpty]
        [CLIArgument("s", "server", "Specifies a server name where the NCache service is running. The default is the local machine.", isFlag: false)]
        public string Server
        {
            get {  return _server; }
            set {  _server = value; }
        }
    }
}
