using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Licensing;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    /// <summary>
    /// Shows what a machine's licence allows after a registration.
    /// </summary>
    public class VerifyLicenseBase
    {
        public IOutputConsole OutputProvider { get; set; }

        /// <summary>
        /// Writes the machine, the type it is registered as (from the installation type), the
        /// licence type and, when showEditionId is true and the licence carries one, the edition
        /// id.
        /// </summary>
        public void DisplayEditionInformation(LicenseManager.LicenseType licenseType, ServerLicenseInfo serverLicenseInfo, string machineName, bool showEditionId, InstallationTypeProvider provider)
        {
            string registrationType = provider.IsClientInstallation ? "Remote Client" : provider.IsDeveloperInstallation ? "Developer" : "Cache Server";
            OutputProvider.WriteLine("Machine:           " + machineName);
            OutputProvider.WriteLine("Registered as:     " + registrationType);
            OutputProvider.WriteLine("License type:      " + licenseType);
            if (showEditionId && !string.IsNullOrEmpty(serverLicenseInfo._editionID))
            {
                OutputProvider.WriteLine("Edition:           " + serverLicenseInfo._editionID);
            }
        }
    }
}
