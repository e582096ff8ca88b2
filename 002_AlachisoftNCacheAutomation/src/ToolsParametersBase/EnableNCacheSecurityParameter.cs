using Alachisoft.NCache.Automation.Util;
using System.Management.Automation;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary>
    /// Encapsulate commandline parameters for enabling security for an NCache cluster.
    /// </summary>
    public class EnableNCacheSecurityParameter : SecurityParametersBase
    {
        /// <summary>
        /// The value passes through a SwitchParameter, which converts to and from bool.
        /// </summary>
        private bool _writeCredentialsToServiceConfig = false;
        /// <summary>
        ///  Indicates whether to store the provided credentials in the service configuration
        ///  (which are encrypted). With security enabled, any caches configured for auto start
        ///  will start using these stored credentials.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies whether to store the provided credentials (encrypted) in the service configuration. When security is enabled, these stored credentials are utilized to start any caches configured for auto start.")]
        [CLIArgument("wctsc", "write-credentials-to-service-config", "Specifies whether to store the provided credentials (encrypted) in the service configuration. When security is enabled, these stored credentials are utilized to start any caches configured for auto start.")]
        public SwitchParameter WriteCredentialsToServiceConfig
        {
            // Defaults to false, so the credentials are not written unless the switch is passed.
            get { return _writeCredentialsToServiceConfig; }
            set { _writeCredentialsToServiceConfig = value; }
        }
    }
}
