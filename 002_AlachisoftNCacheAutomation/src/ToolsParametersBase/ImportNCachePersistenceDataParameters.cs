using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary>
    /// Parameters for importing data exported from a persistence cache back into a stopped one.
    /// </summary>
    public class ImportNCachePersistenceDataParameters : ParameterBase
    {
        private string _cacheName = string.Empty;
        private string _path = string.Empty;
        private string _servers = string.Empty;
        /// <summary>
        /// -1 marks the port as not given; the cmdlet then uses the default port.
        /// </summary>
        private int _port = -1;

        /// <summary>
        ///  Name of the target cache.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies name of the cache to import the data into.")]
        [ValidateNotNullOrEmpty]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
        {
            get { return _cacheName; }
            set { _cacheName = value; }
        }

        /// <summary>
        ///  Path of the file to import.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the path of the file to import, as written by an export.")]
        [ValidateNotNullOrEmpty]
        [CLIArgument("fp", "file-path", "Specifies the path of the file to import, as written by an export.", null, false)]
        public string UNCPath
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        ///  Username/password for the path. Null when not given.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies a user account that has read permissions on the -UNCPath.")]
        [ValidateNotNullOrEmpty]
        [Credential]
        public PSCredential UNCPathCredentials { get; set; }

        /// <summary>
        ///  List of servers hosting the cache.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the cache server names/ips, separated by commas e.g. 203.0.113.10,203.0.113.9. The first one that can read the path imports the data. The default is the local machine.")]
        [ValidateNotNullOrEmpty]
        [CLIArgument("s", "servers", "Specifies the cache server names/ips, separated by commas e.g. 203.0.113.10,203.0.113.9. The first one that can read the path imports the data. The default is the local machine.", null, false)]
        public string Servers
        {
            get { return _servers; }
            set { _servers = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the port on which the cache server is listening. Default port is 8250.")]
        [CLIArgument("p", "port", "Specifies the port on which the cache server is listening. Default port is 8250.", null, false)]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }
    }
}
