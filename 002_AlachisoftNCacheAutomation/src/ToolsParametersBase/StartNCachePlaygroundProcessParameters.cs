using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Management;
using System.Management.Automation;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary> 
    ///  Encapsulates a struct containing the commandline parameters used for Alachisoft.NCache.Tools.ManagementPlayground.
    /// </summary>
    public class StartNCachePlaygroundProcessParameters : ParameterBase
    {
        /// <summary>
        /// An empty server name stands for the default, which the help text gives as the local
        /// machine.
        /// </summary>
        string _serverName = "";
        /// <summary>
        /// Starts at 8250, the management port, so unlike the persistence cmdlets there is no -1
        /// meaning "not given".
        /// </summary>
        int _managementPort = CacheConfigManager.NCacheTcpPort;

        /// <summary>
        ///  Specifies the name of the server on which NCache is installed.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies a server name where the NCache service is running. The default is the local machine.")]
        [CLIArgument("s", "server", "Specifies a server name where the NCache service is running. The default is the local machine.", null, false)]
        public string Server
        {
            // Position 1 lets the server be given without its parameter name.
            get { return _serverName; }
            set { _serverName = value; }
        }


        /// <summary>
        ///  Specifies the port on server where NCache is listening for management commands.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the port on which NCache server is listening. Default port is 8250.")]
        [CLIArgument("p", "port", "Specifies the port on which NCache server is listening. Default port is 8250.", null, false)]
        public int Port
        {

            get { return _managementPort; }
            set { _managementPort = value; }
        }
    }
}
