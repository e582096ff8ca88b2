
/*
 * Base class for the tools parameter classes, adding a shared Credentials parameter and exposing
 * its user name and password to internal callers. The Credential attribute lets PowerShell turn a
 * typed user name into a credential prompt before binding.
 */
namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    public class ParameterBase: CommonParametersBase
    {
        [System.Management.Automation.Parameter(Mandatory = false,
                                                ValueFromPipelineByPropertyName = true,
                                                ValueFromPipeline = true,
                                                HelpMessage = "Specifies the user credentials used to authorize the user for this operation. It is required in case security is enabled on Cache Server. The password must be the same as the active directory user password. The user-id must be the same as the active directory user - id prefixed with the domain name .")]
        [System.Management.Automation.ValidateNotNullOrEmpty]
        [System.Management.Automation.Credential()]
        public System.Management.Automation.PSCredential Credentials { get; set; }

        internal string UserId
        {
            // The null-conditional operator returns null when no credential was supplied instead
            // of throwing.
            get { return Credentials?.UserName; }
        }

        internal string Password
        {
            // GetNetworkCredential turns the secure password into a plain string; the whole
            // expression is null when Credentials is unset.
            get { return Credentials?.GetNetworkCredential().Password; }
        }
    }
}
