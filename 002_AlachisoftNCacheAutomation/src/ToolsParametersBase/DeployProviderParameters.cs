/*
 * Carries the options for deploying a provider assembly to a cache: the assembly's path, the
 * target cache name, and the server and port of the NCache service to reach. Each property is
 * exposed both to PowerShell binding and to the command-line parser through its two attributes,
 * and each reads and writes its private field directly. Strings start empty and the port starts at
 * -1 until an option is bound.
 */
using System;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class DeployProviderParameters : ParameterBase
    {
        /// <summary>
        /// Empty until bound; AssemblyPath is mandatory, so PowerShell prompts for it when it is
        /// missing.
        /// </summary>
        private string _assemblyPath = "";
        string _class = String.Empty;
        string _cacheId = String.Empty;
        string _server = String.Empty;
        /// <summary>
        /// -1 sits outside the valid port range, so an unset port is never confused with a real
        /// one.
        /// </summary>
        int _port = -1;
        System.Collections.ArrayList _attributes;

        /// <summary>
        /// Mandatory but with no Position, so in PowerShell it must be named, as in -AssemblyPath
        /// followed by the file path.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = true,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the path of the assembly which will be configured as a startup loader. ")]
        [CLIArgument("ap", "assembly-path", "Specifies the path of the assembly to be imported.", isFlag: false)]
        public string AssemblyPath
        {
            get { return _assemblyPath; }
            set { _assemblyPath = value; }
        }

        /// <summary>
        /// Position 0 lets the cache name be given as the first unnamed argument, while
        /// AssemblyPath still needs its name.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 0,
                                                Mandatory = true,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the name of the cache.")]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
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
            // Returns the empty string when no server was named.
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


    }
}
