/*
 * Collects the options for exporting a cache's configuration to a location: the cache name, the
 * output path, the server and port to query, and a switch. The PowerShell attributes and the
 * command-line attributes on each property write the same private fields. Path and Name are
 * mandatory and must be non-empty under PowerShell binding; the rest keep their starting values
 * when not supplied.
 */
using System;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class GetCacheConfigurationParameters : ParameterBase
    {
        /// <summary>
        /// Empty until bound; PowerShell validation rejects an empty Path, so a successful cmdlet
        /// binding always fills it.
        /// </summary>
        private string _path = String.Empty;
        private string _file = String.Empty;
        string _cacheId = String.Empty;
        string _server = String.Empty;
        /// <summary>
        /// -1 is outside the port range, so an unset port stays recognisable.
        /// </summary>
        int _port = -1;
        /// <summary>
        /// False until the switch is named.
        /// </summary>
        bool _doNotExportModules;

        /// <summary>
        /// Mandatory and not positional, so it must be named; ValidateNotNullOrEmpty makes
        /// PowerShell reject an empty path before the setter runs.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = true,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the path where config will be generated.")]
        [CLIArgument("", "path", "Specifies the path where config will be generated.", isFlag: false)]
        [System.Management.Automation.ValidateNotNullOrEmpty]
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Position 0 binds the first unnamed argument here; the CLI long name is 'name', not
        /// 'cache-name' as in the other parameter classes.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 0,
                                                Mandatory = true,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the name of the cache for which cache configuration will be generated. ")]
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
        [CLIArgument("s", "server", "Specifies a server name where the NCache service is running. The default is the local machine.", isFlag: false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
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
        /// Uses ArgumentAttribute rather than CLIArgument, listing four spellings (two slash forms,
        /// a single-dash and a double-dash form) for the command line. The bool field converts to
        /// and from SwitchParameter implicitly, so naming the switch stores true.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                               ValueFromPipelineByPropertyName = true,
                                               ValueFromPipeline = true,
                                               HelpMessage = "Specifies whether to show all user data types in cache.")]
        [ArgumentAttribute("/sat", "/showalltypes", "-sat", "--showalltypes", false)]
        public System.Management.Automation.SwitchParameter DoNotExportModules
        {
            get { return _doNotExportModules; }
            set { _doNotExportModules = value; }
        }
    }
}
