/*
 * Carries the inputs for removing a user or group from NCache security. It mirrors the add-user
 * parameters, with a disable-security choice in place of enable-security and no distinguished-name
 * property. Each property is both a PowerShell parameter and a command-line option, and simply
 * passes through to a private field. Defaults therefore come from the initializers: empty strings,
 * port 389 for both domain controllers, and null for the nullable access level and disable choice.
 */
using Alachisoft.NCache.Automation.Util;
using System.Management.Automation;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class RemoveNCacheUserOrGroupParameters : SecurityParametersBase
    {
        private string _cacheId = string.Empty;
        private string _userOrGroupName = string.Empty;
        private AccessLevelSecurity? _accessLevel;
        private bool _writeToServiceConfig = false;
        private string _domainController = string.Empty;
        /// <summary>
        /// 389 is the standard LDAP port and is returned when no controller port is supplied.
        /// </summary>
        private int _domainControllerPort = 389;
        private string _secondaryDomainController = string.Empty;
        private int _secondaryControllerPort = 389;
        /// <summary>
        /// Null until bound, keeping an omitted choice distinct from an explicit No.
        /// </summary>
        private BinaryChoice? _disableSecurity;

        /// <summary>
        ///  Name of the user or group to be removed.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the name of the user or group being added.")]
        [CLIArgument("uogn", "user-or-group-name", "Specifies the name of the user or group being removed.")]
        public string UserOrGroupName
        {
            // Mandatory in PowerShell, so a null or empty name is refused there; direct assignment
            // stores any value.
            get { return _userOrGroupName; }
            set { _userOrGroupName = value; }
        }

        /// <summary>
        /// - Access Level of the user or group to be removed.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the access level of the user or group being added. Valid values are \"Admin\" for an NCache admin and \"Cache\" for a cache-specific user.")]
        [CLIArgument("al", "access-level", "Specifies whether the user or group being removed is a cache user or an admin user.")]
        [ValidateNotNullOrEmpty]
        public AccessLevelSecurity? AccessLevel
        {
            // Null before binding; Mandatory and ValidateNotNullOrEmpty make PowerShell require an
            // actual enum value.
            get { return _accessLevel; }
            set { _accessLevel = value; }
        }

        /// <summary>
        /// Same PrimaryLDAP alias as the add parameters, so one PowerShell name works for both
        /// operations.
        /// </summary>
        [Alias("PrimaryLDAP")]
        [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the IP address or name of the server on which the domain controller is hosted.")]
        [CLIArgument("dc", "domain-controller", "Specifies the IP address or name of the server on which the domain controller is hosted.")]
        public string DomainController
        {
            get { return _domainController; }
            set { _domainController = value; }
        }

        /// <summary>
        /// Optional; stays empty when only a primary controller is given.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the IP address or name of the server on which the secondary domain controller is hosted.")]
        [CLIArgument("sdc", "secondary-domain-controller", "Specifies the IP address or name of the server on which the secondary domain controller is hosted.")]
        public string SecondaryDomainController
        {
            get { return _secondaryDomainController; }
            set { _secondaryDomainController = value; }
        }

        /// <summary>
        /// Aliased as PrimaryLDAPPort for PowerShell; any int is stored as given.
        /// </summary>
        [Alias("PrimaryLDAPPort")]
        [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the port on which the domain controller is listening. The default port is 389.")]
        [CLIArgument("dcp", "domain-controller-port", "Specifies the port on which the domain controller is listening. The default port is 389.")]
        public int DomainControllerPort
        {
            get { return _domainControllerPort; }
            set { _domainControllerPort = value; }
        }

        /// <summary>
        /// Set separately from the primary port; it stays 389 when only DomainControllerPort
        /// changes.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the port on which the secondary domain controller is listening. The default port is 389.")]
        [CLIArgument("sdcp", "secondary-domain-controller-port", "Specifies the port on which the secondary domain controller is listening. The default port is 389.")]
        public int SecondaryDomainControllerPort
        {
            get { return _secondaryControllerPort; }
            set { _secondaryControllerPort = value; }
        }

        /// <summary>
        ///  Name of the target cache.
        /// </summary>
        [Parameter(ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the target cache to enable security.")]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
        {
            // Optional and empty by default; it can come from a piped value or from a piped
            // object's CacheName property.
            get { return _cacheId; }
            set { _cacheId = value; }
        }

        /// <summary>
        /// Specifies whether to disable security after successfully removing the user or group. 
        /// Valid values are "Yes" or "No". Specify "No" to prevent this operation from disabling security.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies whether to disable security after successfully removing the user or group. Valid values are \"Yes\" or \"No\".")]
        [CLIArgument("ds", "disable-security", "Specifies whether to disable security after successfully removing the user or group. Valid values are \"Yes\" or \"No\".")]

        public BinaryChoice? DisableSecurity
        {
            // Three states: Yes, No, or null when the option is omitted.
            get { return _disableSecurity; }
            set { _disableSecurity = value; }
        }
    }
}
