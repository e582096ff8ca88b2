/*
 * Describes a startup loader for one cache: which class in which assembly to run, what parameter
 * string to hand it, how to retry and refresh, and whether to deploy the assembly. CacheName,
 * AssemblyPath and Class are the only mandatory parameters, and the rest keep the defaults set on
 * their backing fields. The port uses -1 as a not-given marker, unlike the activation parameters,
 * which start their port at 8250.
 */
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary>
    /// Parameters for configuring a startup loader class from an assembly on a cache, and
    /// deploying that assembly.
    /// </summary>
    public class AddStartupLoaderParameters : ParameterBase
    {
        private string _cacheName = string.Empty;
        private string _class = string.Empty;
        private string _assemblyPath = string.Empty;
        private string _dependentAssemblyPath = string.Empty;
        private string _parameters = string.Empty;
        private string _server = string.Empty;
        /// <summary>
        /// -1 marks the port as not given; the cmdlet then uses the default port.
        /// </summary>
        private int _port = -1;
        /// <summary>
        /// With the default 0, a failed load gets no further attempt, per the help text. Negative
        /// values are not rejected here.
        /// </summary>
        private int _retries = 0;
        /// <summary>
        /// The interval between retries is in seconds and starts at 0. No range check is made here.
        /// </summary>
        private int _retryInterval = 0;
        /// <summary>
        /// In seconds; it must lie in [1-3600].
        /// </summary>
        private int _refreshInterval = 900;

        /// <summary>
        ///  Name of the target cache.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the name of the cache on which the startup loader is configured.")]
        [ValidateNotNullOrEmpty]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
        {
            get { return _cacheName; }
            // A value bound by PowerShell reaches this setter only after ValidateNotNullOrEmpty
            // has passed. Position 0 and ValueFromPipeline let the name come first without its
            // parameter name, or arrive as a plain string piped in.
            set { _cacheName = value; }
        }

        /// <summary>
        /// Because this is mandatory, PowerShell asks for it when it is omitted in an interactive
        /// session. By default a mandatory string also rejects null and empty values, even without
        /// a validation attribute.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the path of the assembly which holds the startup loader class.")]
        [CLIArgument("ap", "assembly-path", "Specifies the path of the assembly which holds the startup loader class.", null, false)]
        public string AssemblyPath
        {
            get { return _assemblyPath; }
            set { _assemblyPath = value; }
        }

        /// <summary>
        /// This is also mandatory, so the same binding rules as AssemblyPath apply. The value is
        /// kept as one string and is not parsed here.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the full name of the startup loader class.")]
        [CLIArgument("c", "class", "Specifies the full name of the startup loader class.", null, false)]
        public string Class
        {
            get { return _class; }
            set { _class = value; }
        }

        /// <summary>
        /// This is optional and empty by default. It names a folder, whereas AssemblyPath names a
        /// single assembly.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the folder of the assemblies the startup loader depends on, which are deployed with it.")]
        [CLIArgument("dap", "dependent-assembly-path", "Specifies the folder of the assemblies the startup loader depends on, which are deployed with it.", null, false)]
        public string DependentAssemblyPath
        {
            get { return _dependentAssemblyPath; }
            set { _dependentAssemblyPath = value; }
        }

        /// <summary>
        ///  Name=value pairs for the loader, separated by '$', e.g. "connstring=x$timeout=30".
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the parameters passed to the startup loader as name=value pairs separated by '$' e.g. connstring=x$timeout=30")]
        [CLIArgument("param", "parameters", "Specifies the parameters passed to the startup loader as name=value pairs separated by '$' e.g. connstring=x$timeout=30", null, false)]
        public string Parameters
        {
            // In PowerShell, pass this in single quotes. In a double-quoted string such as
            // "connstring=x$timeout=30", $timeout is expanded as a variable and the pairs are
            // lost.
            get { return _parameters; }
            set { _parameters = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies how many times loading is retried after a failure. Default is 0.")]
        [CLIArgument("r", "retries", "Specifies how many times loading is retried after a failure. Default is 0.", null, false)]
        public int Retries
        {
            get { return _retries; }
            set { _retries = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the interval in seconds between retries. Default is 0.")]
        [CLIArgument("ri", "retry-interval", "Specifies the interval in seconds between retries. Default is 0.", null, false)]
        public int RetryInterval
        {
            get { return _retryInterval; }
            set { _retryInterval = value; }
        }

        /// <summary>
        /// 900 seconds is 15 minutes. Nothing in this class enforces the [1-3600] range, so an
        /// out-of-range value binds unchanged.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the interval in seconds at which the datasets are refreshed, in the range [1-3600]. Default is 900.")]
        [CLIArgument("rfi", "refresh-interval", "Specifies the interval in seconds at which the datasets are refreshed, in the range [1-3600]. Default is 900.", null, false)]
        public int RefreshInterval
        {
            get { return _refreshInterval; }
            set { _refreshInterval = value; }
        }

        /// <summary>
        /// An unset switch reads as not present, so polling is off unless the switch is given or a
        /// piped object supplies it by name.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies that the cache polls for datasets to refresh.")]
        [CLIArgument("pfdr", "poll-for-datasets-to-refresh", "Specifies that the cache polls for datasets to refresh.")]
        public SwitchParameter PollForDatasetsToRefresh { get; set; }

        /// <summary>
        /// This is an inverted switch: leaving it out keeps deployment on, per the help text.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies that the assembly is not deployed to the cache servers.")]
        [CLIArgument("nd", "no-deploy", "Specifies that the assembly is not deployed to the cache servers.")]
        public SwitchParameter NoDeploy { get; set; }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies a server name where the cache service is running. The default is the local machine.")]
        [CLIArgument("s", "server", "Specifies a server name where the cache service is running. The default is the local machine.", null, false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        /// <summary>
        /// The port stays at -1 when omitted, so a reader can tell the default from an explicit
        /// 8250. Any int still binds, including other negative values.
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
