// Stand-in for the licence information of a machine, its installation type and the licensing
// calls of the management tools. Every activation, deactivation and evaluation registration goes
// to the licence server stand-in (LicenseServer), which refuses it, so no machine is ever activated:
// a licence info always reports the TRIAL mode of a machine that is not activated.
using System.IO;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Stubs.Licensing;

namespace Alachisoft.NCache.Licensing
{
    public static class LicenseManager
    {
        public enum LicenseType
        {
            TRIAL,
            DEVELOPMENT
        }

        /// <summary>
        /// The licence mode of this machine.
        /// </summary>
        public static LicenseType LicenseMode(string licenseKey)
        {
            return new ServerLicenseInfo().LicenseType;
        }
    }

    /// <summary>
    /// A machine's licence: its mode, edition and installation type.
    /// </summary>
    public class ServerLicenseInfo
    {
        public LicenseManager.LicenseType _licenseType = LicenseManager.LicenseType.TRIAL;

        public string _editionID;

        /// <summary>
        /// This machine's installation type unless the server sets its own.
        /// </summary>
        public string InstallationType { get; set; } = InstallationTypeProvider.Provider.InstallationType;

        public LicenseManager.LicenseType LicenseType
        {
            get { return _licenseType; }
        }
    }
}

namespace Alachisoft.NCache.Common
{
    /// <summary>
    /// The installation type of a machine: Cache Server, Remote Client or Developer.
    /// </summary>
    public class InstallationTypeProvider
    {
        public InstallationTypeProvider(string installationType)
        {
            InstallationType = installationType;
        }

        /// <summary>
        /// This machine's: the one in its server state (127.0.0.1), Cache Server when it has none.
        /// </summary>
        public static InstallationTypeProvider Provider
        {
            get { return new InstallationTypeProvider(File.Exists(CacheServer.StateFile(string.Empty)) ? CacheServer.Load(string.Empty).InstallationType : "Cache Server"); }
        }

        public string InstallationType { get; }

        public bool IsClientInstallation
        {
            get { return InstallationType == "Remote Client"; }
        }

        public bool IsDeveloperInstallation
        {
            get { return InstallationType == "Developer"; }
        }
    }
}

namespace Alachisoft.NCache.Management.Util
{
    /// <summary>
    /// The licensing calls of this machine; each asks the licence server and returns its answer.
    /// </summary>
    public static class LicensingHelper
    {
        public static string ActivateNCache(string key, string firstName, string lastName, string email, string company, string address, string state, string country, string phone, string zipCode, string city, string authCode, bool reactivate, bool offline, string environment, int clients, bool isExtension, string installMode)
        {
            string request = isExtension ? "evaluation extension" : "activation";
            string data = string.Join(";", key, firstName, lastName, email, company, address, state, country, phone, zipCode, city, reactivate, offline, environment, clients, installMode);
            if (!string.IsNullOrEmpty(authCode) && !LicenseServer.Authorize(authCode, request))
            {
                return "The authorization code was not accepted by the licence server.";
            }
            return LicenseServer.Send(request, data);
        }

        public static string RegisterNCacheEvaluation(string key, string email, string firstName, string lastName, string company, bool isEvaluationKey, string installationType, string installMode, string macAddress, bool updateMac)
        {
            return LicenseServer.Send(isEvaluationKey ? "evaluation registration" : "evaluation extension", string.Join(";", key, email, firstName, lastName, company, installationType, installMode, macAddress, updateMac));
        }

        public static string DeactivateNCache(string key, bool offline)
        {
            return LicenseServer.Send("deactivation", string.Join(";", key, offline));
        }
    }
}
