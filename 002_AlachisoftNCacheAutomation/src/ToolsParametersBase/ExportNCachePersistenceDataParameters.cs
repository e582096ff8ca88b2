/*
 * Gathers the inputs for exporting a cache's persisted data: the cache name, server list and port,
 * and the output file path with credentials for it. Switches cover listing all user types and
 * keeping metadata, and an option picks a single type. Options are declared with ArgumentAttribute
 * in slash and dash spellings, such as /s, /server, -s and --server, rather than with CLIArgument.
 * The properties only store what they are given.
 */
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class ExportNCachePersistenceDataParameters : ParameterBase
    {
        private string _path = string.Empty;
        private bool _showAllTypes = false;
        private bool _includeMetadata = false;
        private string _type = string.Empty;
        private PSCredential _credential;

        private string _server = string.Empty;
        /// <summary>
        /// Starts at -1, not at the 8250 named in the Port help text, and stays -1 unless a port is
        /// bound.
        /// </summary>
        private int _port = -1;
        private string _cacheName = string.Empty;

        /// <summary>
        ///  Name of the target cache to be exported.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies name of the cache to be exported.")]
        [ValidateNotNullOrEmpty]
        [Argument("", "")]
        public string CacheName
        {
            // Position 0 lets PowerShell take the cache name as the first unnamed argument;
            // Mandatory and ValidateNotNullOrEmpty make it required and non-empty there.
            get { return _cacheName; }
            set { _cacheName = value; }
        }

        /// <summary>
        ///  List of server hosting cache.
        /// </summary>
        [Argument("/s", "/server", "-s", "--server")]
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the NCache server names/ips where Cache should be configured, seperated by commas e.g. 203.0.113.10, 203.0.113.9")]
        [ValidateNotNullOrEmpty]
        public string Server
        {
            // Kept as one comma-separated string, such as two addresses joined by a comma; nothing
            // here splits it.
            get { return _server; }
            set { _server = value; }
        }

        /// <summary>
        ///  Port at which the corresponding server is listening.
        /// </summary>
        [Argument("/p", "/port", "-p", "--port")]
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the port on which NCache server is listening. Default port is 8250.")]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>
        ///  Path of the output file.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Name for the output file")]
        [ValidateNotNullOrEmpty]
        [Argument("/fp", "/filepath", "-fp", "--filepath")]
        public string UNCPath
        {
            // Returned exactly as stored; no path normalisation or UNC check happens in this
            // property.
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }


        /// <summary>
        ///  Username/password.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies a user account that has read and write permissions to both persistence store as well as on the -UNCPath.")]
        [ValidateNotNullOrEmpty]
        [Credential]
        public PSCredential UNCPathCredentials { get; set; }

        /// <summary>
        ///  Showing all types in cache.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies whether to show all user data types in cache.")]
        [Argument("/sat", "/showalltypes", "-sat", "--showalltypes", false)]
        public SwitchParameter ShowAllTypes
        {
            // A switch backed by a bool that starts false, so it is off unless present.
            get { return _showAllTypes; }
            set { _showAllTypes = value; }
        }


        /// <summary>
        /// Off by default; the help text states that an export without metadata cannot be imported
        /// back into NCache.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies whether the metadata should be stored. Data can be imported back to NCache if the metadata is included")]
        [ValidateNotNullOrEmpty]
        [Argument("/im", "/includemetadata", "-im", "--includemetadata")]
        public SwitchParameter IncludeMetadata
        {
            get { return _includeMetadata; }
            set { _includeMetadata = value; }
        }

        /// <summary>
        ///  Specific type mapped through UserDataTypes.xml.
        /// </summary>
        [Argument("/t", "/type", "-t", "--type")]
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Stores a specific user type to export")]
        [ValidateNotNullOrEmpty]
        public string Type
        {
            // Empty string when no type is given; any non-empty name is stored without lookup.
            get { return _type; }
            set { _type = value; }
        }
    }
}
