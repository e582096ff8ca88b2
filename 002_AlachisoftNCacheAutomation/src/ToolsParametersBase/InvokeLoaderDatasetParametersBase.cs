/*
 * Holds what a cmdlet needs to refresh one loader dataset: the cache, the dataset, when to
 * refresh, and the server and port to reach. Each property can be bound by PowerShell through its
 * Parameter attribute, or filled from command-line options through its CLIArgument attribute. For
 * example, the cache name matches "/cn", "-cn", "/cache-name" or "--cache-name". CacheName is the
 * only positional argument, and it can also come straight from the pipeline. The properties only
 * store and return their backing fields.
 */
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary>
    /// Parameters for refreshing one dataset of a running cache's loader.
    /// </summary>
    public class InvokeLoaderDatasetParametersBase : ParameterBase
    {
        /// <summary>
        /// Starts empty rather than null, so reading the name before any binding gives an empty
        /// string.
        /// </summary>
        private string _cacheName = string.Empty;
        private string _dataset = string.Empty;
        /// <summary>
        /// Empty means no server was given; the help text names the local machine as the default.
        /// </summary>
        private string _server = string.Empty;
        /// <summary>
        /// -1 marks the port as not given; the cmdlet then uses the default port.
        /// </summary>
        private int _port = -1;
        /// <summary>
        /// Stays RefreshNow when the option is left out, as the help text promises.
        /// </summary>
        private RefreshPreference _refreshPreference = RefreshPreference.RefreshNow;

        /// <summary>
        ///  Name of the target cache.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the name of the cache whose dataset is refreshed.")]
        [ValidateNotNullOrEmpty]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
        {
            get { return _cacheName; }
            set { _cacheName = value; }
        }

        /// <summary>
        /// Mandatory but with no Position, so PowerShell needs it named. The isFlag argument is
        /// null and string is no flag type, so "-d" takes a value.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the dataset to refresh, as configured for the cache loader.")]
        [CLIArgument("d", "dataset", "Specifies the dataset to refresh, as configured for the cache loader.", null, false)]
        public string Dataset
        {
            get { return _dataset; }
            set { _dataset = value; }
        }

        /// <summary>
        /// The enum type limits PowerShell to the two RefreshPreference names. A non-bool type with
        /// null isFlag makes "-rp" take a value.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies when the dataset is refreshed. Valid values are \"RefreshNow\" (default) and \"RefreshOnNextInterval\".")]
        [CLIArgument("rp", "refresh-preference", "Specifies when the dataset is refreshed. Valid values are \"RefreshNow\" (default) and \"RefreshOnNextInterval\".", null, false)]
        public RefreshPreference RefreshPreference
        {
            get { return _refreshPreference; }
            set { _refreshPreference = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies a server name where the cache service is running. The default is the local machine.")]
        [CLIArgument("s", "server", "Specifies a server name where the cache service is running. The default is the local machine.", null, false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        /// <summary>
        /// An int rather than an int?, so an omitted port keeps the field's -1.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the port on which the cache server is listening. Default port is 8250.")]
        [CLIArgument("p", "port", "Specifies the port on which the cache server is listening. Default port is 8250.", null, false)]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }
    }
}
