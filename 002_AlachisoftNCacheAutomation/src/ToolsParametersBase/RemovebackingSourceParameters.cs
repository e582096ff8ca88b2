/*
 * Holds the options for removing a backing source from a cache: the cache name, the provider name,
 * read-through and write-through switches, and the server and port to contact. The PowerShell
 * attributes and the command-line attributes on each property write the same private fields, and
 * each property stores its value unchanged. Only CacheName is mandatory; every other option keeps
 * its starting value when not supplied. The two switches are independent, so a caller may name
 * either, both or neither.
 */
using Alachisoft.NCache.Automation.Util;
using System;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class RemovebackingSourceParameters : ParameterBase
    {
        /// <summary>
        /// Empty until bound; CacheName's validation rejects an empty name under PowerShell.
        /// </summary>
        string _cacheId = String.Empty;
        string _parameters;
        string _server = String.Empty;
        /// <summary>
        /// -1 is outside the valid port range, so an unset port is never mistaken for one the
        /// caller supplied.
        /// </summary>
        int _port = -1;
        /// <summary>
        /// Empty string until a provider name is bound.
        /// </summary>
        string _providerName = String.Empty;
        /// <summary>
        /// Both flags start false and change only when their matching switch is named, so naming
        /// neither leaves both false.
        /// </summary>
        bool _readthru = false;
        bool _writethru = false;

        /// <summary>
        /// Position 0 and ValueFromPipeline let the cache name arrive as the first unnamed argument
        /// or as a piped string.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 0, Mandatory = true,
                                               ValueFromPipelineByPropertyName = true,
                                               ValueFromPipeline = true,
                                               HelpMessage = " Specifies the name of the cache for which backing source will be removed.")]
        [System.Management.Automation.ValidateNotNullOrEmpty]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
        {
            get { return _cacheId; }
            set { _cacheId = value; }
        }
        /// <summary>
        /// The stored bool converts to SwitchParameter on read and back on write, so -ReadThru
        /// stores true.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies if provided backing source is configured for ReadThru.")]
        [CLIArgument("r", "readthru", "Specifies if provided backing source is configured for ReadThru.", isFlag: false)]
        public System.Management.Automation.SwitchParameter ReadThru
        {
            get { return _readthru; }
            set { _readthru = value; }
        }

        /// <summary>
        /// Set independently of ReadThru; naming both switches stores true in both fields.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                               ValueFromPipelineByPropertyName = true,
                                               ValueFromPipeline = false,
                                               HelpMessage = "Specifies if provided backing source is configured for WriteThru.")]
        [CLIArgument("w", "writethru", "Specifies if provided backing source is configured for WriteThru.", isFlag: false)]
        public System.Management.Automation.SwitchParameter WriteThru
        {
            get { return _writethru; }
            set { _writethru = value; }
        }

        /// <summary>
        /// Optional; callers read back the empty string when it is not given.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = false,
                                                HelpMessage = "Specifies a server name where the NCache service is running. The default is the local machine.")]
        [CLIArgument("s", "server", "Specifies a server name where the NCache service is running. The default is the local machine.", null, false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        /// <summary>
        /// Optional; stays -1 when not given, rather than the 8250 named in the help text.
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

        /// <summary>
        /// Optional and stored as typed; left empty when the caller does not name a provider.
        /// </summary>
        [System.Management.Automation.Parameter(Mandatory = false,
                                            ValueFromPipelineByPropertyName = true,
                                            ValueFromPipeline = false,
                                            HelpMessage = "Specifies the provider name.")]
        [CLIArgument("pn", "provider-name", "Specifies the provider name.", null, false)]
        public string ProviderName
        {
            get { return _providerName; }
            set { _providerName = value; }
        }
    }
}
