/*
 * Turns on security for the NCache service on one or more comma-separated servers. All the work
 * runs from BeginProcessing, which creates the output console and then calls EnableNCacheSecurity.
 * For each server, that method connects over RPC, checks the admin credentials and requires at
 * least one administrator user or group in the server's security map. It then calls
 * EnableSecurityTask, which checks node-administrator rights, verifies the user against the
 * configured domain controllers and saves the enabled security map.
 */
using System;
using System.Management.Automation;

using Alachisoft.NCache.Common;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Tools.Common;

namespace Alachisoft.NCache.Automation.ToolsBase
{

    /// <summary>
    /// ProcessRecord is empty, so the whole operation runs once per invocation from BeginProcessing
    /// rather than once per pipeline input.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Enable, "NCacheSecurity")]
    public class EnableNCacheSecurityBase : EnableNCacheSecurityParameter, IConfiguration
    {
        object _syncSecurityMap = new object();
        /// <summary>
        /// Filled by VerifyAdminCredentials and read by EnableSecurityTask.
        /// </summary>
        string _adminName = string.Empty;
        string _adminPassword = string.Empty;
        /// <summary>
        /// Connection to the server of the current loop pass, replaced on every pass and used by
        /// EnableSecurityTask.
        /// </summary>
        private ICacheServer cacheServer;
        private string[] servers;
        private string _dn;
        /// <summary>
        /// One instance is reused for every server: the loop sets ServerName and Port before
        /// connecting, and EnableSecurityTask reads ServerName back.
        /// </summary>
        private NCacheRPCService NCache = new NCacheRPCService("");

        #region CommonMethods

        public bool ValidateParameters()
        {
            if (this.Server == string.Empty)
            {
                OutputProvider.WriteErrorLine("Error: Server not specified.");
                return false;
            }

            // The pieces are trimmed, so "a, b" gives the server names "a" and "b".
            this.servers = this.Server.Split(',', StringSplitOptions.TrimEntries);
            return true;
        }

        /// <summary>
        /// A missing credential object, user name or password each prints its own error and returns
        /// false.
        /// </summary>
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
        #endregion
        /// <summary>
        /// Re-reads the security map from the current server, marks it enabled and saves it. Any
        /// exception is printed and turned into false, so the caller skips the success message.
        /// </summary>
        private bool EnableSecurityTask()
        {
            try
            {
                SecurityConfig securityMap = cacheServer.GetSecurityMap();

                securityMap.Enabled = true;

                if (securityMap.Enabled)
                {
                    if (!UserVerfication.VerifyNodeAministrator(NCache.ServerName, _adminName, _adminPassword))
                    {
                        OutputProvider.WriteErrorLine("Error: You do not have sufficient permissions to perform this operation.");
                        return false;
                    }
                }
                else
                {
                    OutputProvider.WriteErrorLine("Error: You do not have sufficient permissions to perform this operation.");
                    return false;
                }

                if (securityMap.Administrator.Users != null && securityMap.Administrator.Users.Length > 0 || securityMap.Administrator.Groups != null && securityMap.Administrator.Groups.Length > 0)
                {
                    // When no secondary domain controller is configured, its name is passed as
                    // null and its port as 0.
                    UserVerfication.VerifyUserInConfig(securityMap, _adminName, _adminPassword, securityMap.DomainController.DomainControllerName, securityMap.DomainController.Port, securityMap.SecondaryDomainController?.DomainControllerName, securityMap.SecondaryDomainController?.Port ?? 0);
                    securityMap.Enabled = true;
                    // The admin name and password are sent to the server encrypted.
                    cacheServer.UpdateSecurity(securityMap, EncryptionUtil.Encrypt(_adminName), EncryptionUtil.Encrypt(_adminPassword), WriteCredentialsToServiceConfig);
                }
                else
                {
                    OutputProvider.WriteErrorLine("Error: Failed to enable security as no users or groups added. Please use the Add-NCacheUserOrGroup cmdlet to add users or groups before enabling security.");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                OutputProvider.WriteErrorLine("Error: {0}", ex.Message);
                return false;
            }

        }

        /// <summary>
        /// An unreachable server is skipped with an error. Failing credentials, or a server with no
        /// administrator users or groups, end the whole run, and later servers in the list are not
        /// processed.
        /// </summary>
        public void EnableNCacheSecurity()
        {
            if (!ValidateParameters())
            {
                return;
            }
            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);

            foreach (string server in servers)
            {
                NCache.ServerName = server;
                NCache.Port = Port;
                // Waits up to 30 seconds for the connection.
                cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);

                if (cacheServer == null)
                {
                    OutputProvider.WriteErrorLine("Error: NCache service could not be contacted on server.");
                    continue;
                }
                if (!VerifyAdminCredentials())
                {
                    return;
                }

                SecurityConfig securityMap = cacheServer.GetSecurityMap();

                // Users take precedence: the first group is used only when there are no
                // administrator users.
                if (securityMap.Administrator.Users != null && securityMap.Administrator.Users.Length > 0)
                {
                    _dn = ToolsUtil.GetDNOfUser(securityMap.Administrator.Users[0]);
                }
                else if (securityMap.Administrator.Groups != null && securityMap.Administrator.Groups.Length > 0)
                {
                    _dn = ToolsUtil.GetDNOfGroup(securityMap.Administrator.Groups[0]);
                }
                else
                {
                    OutputProvider.WriteErrorLine("Error: Failed to enable security as no users or groups added. Please use the Add-NCacheUserOrGroup cmdlet to add users or groups before enabling security.");
                    return;
                }
                if (EnableSecurityTask())
                {
                    OutputProvider.WriteLine("Info: NCache security successfully enabled on " + server + ".");
                }
            }
        }
        public void InitializeCommandLinePrameters(String[] args)
        {
            // Copied to a local because this cannot be passed by ref.
            object obj = this;

            CommandLineArgumentParser.CommandLineParser(ref obj, args);
        }

        protected override void BeginProcessing()
        {
            try
            {
                // The output provider must exist before EnableNCacheSecurity runs, because every
                // message goes through it.
                OutputProvider = new PowerShellOutputConsole(this);
                TOOLNAME = "Enable-NCacheSecurity";
                EnableNCacheSecurity();
            }
            catch (Exception e)
            {
                // Any exception escaping EnableNCacheSecurity is written through the same console.
                OutputProvider.WriteErrorLine(e);
            }
        }

        protected override void ProcessRecord()
        {
        }
    }
}
