/*
 * Turns security off on each server listed in a comma-separated value. For each server, it
 * connects, reads the admin credentials and reads the security map. A node whose administrator
 * lists are both empty is reported as already disabled, and the command ends there. Otherwise
 * DisableSecurityTask clears the flag, checks permissions and saves the map with encrypted
 * credentials. The NCache and cacheServer fields are repointed for each server.
 */
using System;
using Alachisoft.NCache.Tools.Common;
using Alachisoft.NCache.Common;


using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Automation.ToolsParametersBase;
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Automation.ToolsOutput;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    [Cmdlet(VerbsLifecycle.Disable,"NCacheSecurity")]
    public class DisableNCacheSecurityBase : SecurityParametersBase, IConfiguration
    {
        private NCacheRPCService NCache = new NCacheRPCService("");
        private ICacheServer cacheServer;

        /// <summary>
        /// Holds the DN of the first administrator user, or else of the first group, on the server
        /// checked most recently.
        /// </summary>
        private string _dn;
        private string[] servers;

        private object _syncSecurityMap = new object();
        private string _adminName = string.Empty;
        private string _adminPassword = string.Empty;

        /// <summary>
        /// Validate user inputs
        /// </summary>
        public bool ValidateParameters()
        {
            if (Server == string.Empty)
            {
                OutputProvider.WriteErrorLine("Error: Server not specified.");
                return false;
            }
            // Entries are trimmed, so "a, b" yields "a" and "b".
            servers = Server.Split(',', StringSplitOptions.TrimEntries);
            return true;
        }

        private bool VerifyAdminCredentials()
        {

            if (AdminCredentials == null)
            {
                OutputProvider.WriteErrorLine("Error: Admin credentials not specified.");
                return false;
            }

            _adminName = AdminCredentials.UserName;
            _adminPassword = AdminCredentials.GetNetworkCredential().Password;

            if (string.IsNullOrEmpty(_adminName))
            {
                OutputProvider.WriteErrorLine("Error: Admin name not specified.");
                return false;
            }
            if (string.IsNullOrEmpty(_adminPassword))
            {
                OutputProvider.WriteErrorLine("Error: Admin password not specified.");
                return false;
            }
            return true;
        }

        #region - SPECIFIC FUNCTIONS -

        /// <summary>
        /// The flag is cleared only on the local copy and is saved only after every check passes. A
        /// failed permission check or any exception reports and returns false, with nothing
        /// written. The user check uses the controllers stored in the map, and the secondary port
        /// falls back to 0 when no secondary is configured.
        /// </summary>
        private bool DisableSecurityTask()
        {
            try
            {
                SecurityConfig securityConfig = cacheServer.GetSecurityMap();
                securityConfig.Enabled = false;

                if (!UserVerfication.VerifyNodeAministrator(NCache.ServerName, _adminName, _adminPassword))
                {
                    OutputProvider.WriteErrorLine("Error: You do not have sufficient permissions to perform this operation.");
                    return false;
                }

                // Verification runs only when some administrator entry exists.
                if ((securityConfig.Administrator.Users != null && securityConfig.Administrator.Users.Length != 0) || (securityConfig.Administrator.Groups != null && securityConfig.Administrator.Groups.Length != 0))
                {
                    UserVerfication.VerifyUserInConfig(securityConfig, _adminName, _adminPassword, securityConfig.DomainController.DomainControllerName, securityConfig.DomainController.Port, securityConfig.SecondaryDomainController?.DomainControllerName, securityConfig.SecondaryDomainController?.Port ?? 0);
                }

                cacheServer.UpdateSecurity(securityConfig, EncryptionUtil.Encrypt(_adminName), EncryptionUtil.Encrypt(_adminPassword), false);
                return true;
            }
            catch (Exception ex)
            {
                OutputProvider.WriteErrorLine("Error: {0}", ex.Message);
                return false;
            }
        }

        #endregion
        #region - PUBLIC FUNCTIONS -

        /// <summary>
        /// Command to disable security in NCache.
        /// </summary> 
        public void DisableNCacheSecurity()
        {
            if (!ValidateParameters())
                return;

            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);
            foreach (string server in servers)
            {

                NCache.ServerName = server;
                NCache.Port = this.Port;
                cacheServer = NCache.GetCacheServer(TimeSpan.FromSeconds(30), true);
                if (cacheServer == null)
                {
                    OutputProvider.WriteErrorLine("Error: NCache service could not be contacted on server.");
                    continue;
                }

                if (!VerifyAdminCredentials())
                {
                    return;
                }
          
                SecurityConfig securityConfig = cacheServer.GetSecurityMap();

                if (securityConfig.Administrator.Users != null && securityConfig.Administrator.Users.Length != 0)
                {
                    _dn = ToolsUtil.GetDNOfUser(securityConfig.Administrator.Users[0]);
                }
                else if (securityConfig.Administrator.Groups != null && securityConfig.Administrator.Groups.Length != 0)
                {
                    _dn = ToolsUtil.GetDNOfGroup(securityConfig.Administrator.Groups[0]);
                }
                else
                {
                    OutputProvider.WriteErrorLine("Error: Security is already disabled on the specified server.");
                    return;
                }
                // The success line is printed only when the task returns true, since failures are
                // reported inside it.
                if (DisableSecurityTask())
                {
                    OutputProvider.WriteLine("Info: NCache security successfully disabled on " + server + ".");
                }
            }
        }

        #endregion

        public void InitializeCommandLinePrameters(string[] args)
        {
            object obj = this;
            CommandLineArgumentParser.CommandLineParser(ref obj, args);
        }

        /// <summary>
        /// The whole command runs here, with output set first so the catch can print any exception
        /// that escapes.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                this.OutputProvider = new PowerShellOutputConsole(this);
                this.TOOLNAME = "Disable-NCacheSecurity";
                this.DisableNCacheSecurity();
            }
            catch (Exception exc)
            {
                OutputProvider.WriteErrorLine(exc);
            }
        }
        protected override void ProcessRecord()
        {
        }
    }

}
