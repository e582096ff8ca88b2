/*
 * Holds the options for setting MapReduce tuning values on a cache. Each property carries two sets
 * of attributes, one for PowerShell cmdlet binding and one for the command-line argument parser,
 * so either front end fills the same object. Every property is a plain get/set over its private
 * field, and the consuming command reads the values back unchanged. Fields start at neutral values
 * (empty strings, zero counts, port -1) and keep them when an option is not supplied.
 */
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class ConfigureMapReduceParameters : ParameterBase
    {
        /// <summary>
        /// Empty until bound; the mandatory attribute on CacheName means PowerShell prompts for it
        /// interactively when it is omitted.
        /// </summary>
        string _cacheId = "";
        /// <summary>
        /// The four tuning counts start at zero and are stored without range checks, so whatever
        /// integer the caller passes, including a negative one, is kept as is.
        /// </summary>
        int _maxTasks = 0;
        int _chunkSize = 0;
        int _queueSize = 0;
        int _maxExceptions = 0;
        string _server = "";
        /// <summary>
        /// -1 lies outside the 0–65535 port range, so it can be told apart from any port the caller
        /// supplies; the 8250 named in the help text is not assigned here.
        /// </summary>
        int _port = -1;

        /// <summary>
        /// Position 0 binds the first unnamed argument, so running the command with a bare
        /// 'mycache' sets CacheName to mycache without the -CacheName prefix.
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
        /// Optional and not positional, so it binds only when named; absent, it stays 0.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the maximum number of tasks to be executed in parallel.")]
        [CLIArgument("mt", "max-tasks", "Specifies the maximum number of tasks to be executed in parallel.", isFlag: false)]
        public int MaxTasks
        {
            get { return _maxTasks; }
            set { _maxTasks = value; }
        }

        /// <summary>
        /// A blank line separates the two attributes, but C# still applies both to this property.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                               ValueFromPipelineByPropertyName = true,
                                               ValueFromPipeline = false,
                                               HelpMessage = "Specifies the number of elements a chunk should contain before it is transmitted to combiner or reducer.")]

        [CLIArgument("cs", "chunk-size", "Specifies the number of elements a chunk should contain before it is transmitted to combiner or reducer.", isFlag: false)]
        public int ChunkSize
        {
            get { return _chunkSize; }
            set { _chunkSize = value; }
        }

        /// <summary>
        /// Stored unchecked like the other counts; 0 remains when the option is not given.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies the maximum number of tasks that can be queued if the server is busy.")]
        [CLIArgument("qs", "queue-size", "Specifies the maximum number of tasks that can be queued if the server is busy.", isFlag: false)]
        public int QueueSize
        {
            get { return _queueSize; }
            set { _queueSize = value; }
        }

        /// <summary>
        /// Optional count that keeps its zero default unless the caller names it.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies maximum avoidable exceptions while executing the task.")]
        [CLIArgument("me", "max-exceptions", "Specifies maximum avoidable exceptions while executing the task.", isFlag: false)]
        public int MaxExceptions
        {
            get { return _maxExceptions; }
            set { _maxExceptions = value; }
        }
    }
}
