/*
 * Carries the inputs for adding a user or group to NCache security. Each property is exposed both
 * as a PowerShell parameter through Parameter and as a command-line option through CLIArgument.
 * Every property is a plain pass-through to a private field or an auto-property, so defaults come
 * from the field initializers and nothing is checked here beyond the PowerShell validation
 * attributes. Name, distinguished name and access level are mandatory in PowerShell. Cache name,
 * the two domain controllers with their ports, and the enable-security choice are optional.
 */
using Alachisoft.NCache.Automation.Util;
using System.Management.Automation;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary> 
    ///  Encapsulates a struct containing the commandline parameters used for ncache Add User cmdlets.
    /// </summary>
    public class AddNCacheUserOrGroupParameter : SecurityParametersBase
    {
        /// <summary>
        /// Empty rather than null, so CacheName reads as an empty string when no cache is named.
        /// </summary>
        private string _cacheId = string.Empty;
        private string _userOrGroupName = string.Empty;
        /// <summary>
        /// Nullable, so an unset access level reads as null instead of the enum's first value;
        /// PowerShell still demands it because the parameter is Mandatory.
        /// </summary>
        private AccessLevelSecurity? _accessLevel;
        private string _domainController = string.Empty;
        /// <summary>
        /// 389 is the standard LDAP port and is what DomainControllerPort returns when no port is
        /// given; the secondary port starts at the same value.
        /// </summary>
        private int _domainControllerPort = 389;
        private string _secondaryDomainController = string.Empty;
        private int _secondaryControllerPort = 389;
        /// <summary>
        /// Null means neither Yes nor No was supplied, which stays distinguishable from an explicit
        /// No.
        /// </summary>
        private BinaryChoice? _enableSecurity;

        /// <summary>
        ///  Name of the user or group to be added.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the name of the user or group being added.")]
        [CLIArgument("uogn", "user-or-group-name", "Specifies the name of the user or group being added.")]
        public string UserOrGroupName
        {
            // Through PowerShell a Mandatory string cannot arrive null or empty, but the setter
            // itself stores whatever it is given, with no trimming or check.
            get { return _userOrGroupName; } 
            set { _userOrGroupName = value; }
        }

        /// <summary>
        ///  Distinguished Name of the user or group to be added.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the Distinguished Name (DN) of the user or group being added. This DN uniquely identifies the user or group in the LDAP directory.")]
        [CLIArgument("uogdn", "user-or-group-dn", "Specifies the Distinguished Name (DN) of the user or group being added. This DN uniquely identifies the user or group in the LDAP directory.")]
        public string UserOrGroupDN { get; set; }

        /// <summary>
        ///  Access level of the user or group to be added.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the access level of the user or group being added. Valid values are \"Admin\" for an NCache admin and \"Cache\" for a cache-specific user.")]
        [CLIArgument("al", "access-level", "Specifies the access level of the user or group being added. Valid values are \"Admin\" for an NCache admin and \"Cache\" for a cache-specific user.")]
        [ValidateNotNullOrEmpty]
        public AccessLevelSecurity? AccessLevel
        {
            // Mandatory plus ValidateNotNullOrEmpty make PowerShell reject a missing or null
            // level; assigning the property directly bypasses those checks.
            get { return _accessLevel; }
            set { _accessLevel = value; }
        }

        /// <summary>
        ///  Name of the target cache.
        /// </summary>
        [Parameter(ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the target cache to enable security.")]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
        {
            // Optional and empty by default; it can be filled from a piped value or from a piped
            // object's CacheName property.
            get { return _cacheId; }
            set { _cacheId = value; }
        }

        /// <summary>
        /// The PrimaryLDAP alias lets PowerShell callers write -PrimaryLDAP, while the command-line
        /// names stay dc and domain-controller.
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
        /// Has no alias, so its PowerShell name is SecondaryDomainController itself; stays empty
        /// when only a primary controller is given.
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
        /// Independent of the primary port: setting DomainControllerPort to 636 leaves this at 389
        /// unless it is set too.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the port on which the secondary domain controller is listening. The default port is 389.")]
        [CLIArgument("sdcp", "secondary-domain-controller-port", "Specifies the port on which the secondary domain controller is listening. The default port is 389.")]
        public int SecondaryDomainControllerPort
        {
            get { return _secondaryControllerPort; }
            set { _secondaryControllerPort = value; }
        }

        /// <summary>
        /// Specifies whether to enable security after successfully adding the user or group. 
        /// Valid values are "Yes" or "No". Specify "No" to prevent this operation from enabling security.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies whether to enable security after successfully adding the user or group. Valid values are \"Yes\" or \"No\".")]
        [CLIArgument("es", "enable-security", "Specifies whether to enable security after successfully adding the user or group. Valid values are \"Yes\" or \"No\".")]
        public BinaryChoice? EnableSecurity
        {
            // Returns null when the option was not supplied, so readers face three states: Yes, No
            // and unset.
            get { return _enableSecurity; }
            set { _enableSecurity = value; }
        }
    }
}
