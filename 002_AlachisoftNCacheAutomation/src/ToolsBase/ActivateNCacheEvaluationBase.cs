/*
 * Runs a PowerShell cmdlet that registers a machine for evaluation with a key plus name and email,
 * either through a remote cache service or locally. BeginProcessing sets the output console and
 * calls ActivateNCache. That method validates parameters, connects to the server when one is
 * named, and asks for confirmation if the requested install mode differs from the current
 * registration type on a non-trial license. RegisterEval then performs the registration and
 * returns the response text together with the license information read afterwards. On success, the
 * edition details are shown through VerifyLicenseBase, and the remote connection is disposed at
 * the end.
 */
using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Common; 
using Alachisoft.NCache.Licensing;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Tools.Common; 


using System;
using System.Management.Automation;


namespace Alachisoft.NCache.Automation.ToolsBase
{
    /// <summary>
    /// Class that registers NCache for evaluation, when run without paramters and when run with Alachisoft NCache key
    /// </summary>
    [Cmdlet(VerbsLifecycle.Register, "NCacheEvaluation")]
    public class ActivateNCacheEvaluationBase : ActivateNCacheEvaluationParameters, IConfiguration
    {
        /// <summary>
        /// Created with an empty server name; ServerName and Port are set in ActivateNCache before
        /// connecting.
        /// </summary>
        NCacheRPCService NCache = new NCacheRPCService("");
        ICacheServer cacheServer;
        /// <summary>
        /// Set in ValidateParameters when Key is non-empty; it gates the name checks and the
        /// registration itself.
        /// </summary>
        bool isEvalKey = false;
        bool isExtKey = false;
        /// <summary>
        /// True only after a successful remote connection, and it routes RegisterEval to the
        /// service.
        /// </summary>
        bool registerThroughService = false;

        /// <summary>
        /// Replaced by the post-registration license info returned from RegisterEval before the
        /// edition display.
        /// </summary>
        ServerLicenseInfo serverLicenseInfo;
        /// <summary>
        /// Set when the user confirms a registration-type change, which triggers the restart
        /// warning.
        /// </summary>
        bool isMachineRegistered;
        InstallationTypeProvider provider;
        /// <summary>
        /// Validates cmdlet parametes
        /// </summary>
        public bool ValidateParameters()
        {

            // The logo is printed before validation, so it appears even on failure.
            ToolsUtil.PrintLogo(OutputProvider, this.printLogo, this.TOOLNAME);

            if (!string.IsNullOrEmpty(this.Key))
                isEvalKey = true;

            // With no Key given, this check fails and validation stops.
            if (!isEvalKey && !isExtKey)
            {
                OutputProvider.WriteErrorLine(  "{0}Atleast one key (Evaluation Key or Extension key) must be specified.{0}", Environment.NewLine);
                return false;
            }

            // First name, last name and email are required only when registering with a key.
            if (isEvalKey)
            {
                if (this.FirstName.Length == 0)
                {
                    OutputProvider.WriteErrorLine( "{0}First Name must be specified{0}", Environment.NewLine);
                    return false;
                }

                if (this.LastName.Length == 0)
                {
                    OutputProvider.WriteErrorLine( "{0}Last Name must be specified{0}", Environment.NewLine);
                    return false;
                }

                if (this.Email.Length == 0)
                {
                    OutputProvider.WriteErrorLine( "{0}Email must be specified{0}", Environment.NewLine);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Command that registers machine for evaluation
        /// </summary>
        public void ActivateNCache()
        {
            ToolsUtil.GetServiceBindedIP();
            if (!ValidateParameters())
                return;

            // A non-empty Server selects the remote path; otherwise registration runs on this
            // machine.
            if (this.Server != null && !this.Server.Equals(""))
            {
                this.NCache.ServerName = this.Server;
                this.NCache.Port = this.Port;
                try
                {
                    // Waits up to 30 seconds. A failure in the connection or in either query
                    // aborts with a single error message.
                    this.cacheServer = this.NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30));
                    serverLicenseInfo = cacheServer.GetServerLicenseInfo();
                    provider = cacheServer.GetInstallationTypeProvider();
                }
                catch (Exception) 
                {
                    OutputProvider.WriteErrorLine("Error: NCache service could not be contacted on server.");
                    return;
                }
                this.registerThroughService = true;
            }
            else
            {
                // The local path uses a default license object and the process-wide installation
                // provider.
                serverLicenseInfo = new ServerLicenseInfo();
                provider = Common.InstallationTypeProvider.Provider;
            }

            // Unlike Register-NCache, this compares case-insensitively and has no reactivation
            // exception. Any non-trial machine whose requested mode differs from its current type
            // is prompted.
            if (serverLicenseInfo.LicenseType != LicenseManager.LicenseType.TRIAL && !GetRegistrationType().ToLower().Equals(GetInstallMode().ToLower()))
            {
                if (!AskUserForReRegistration())
                    return;
            }

            if (isEvalKey)
            {
                try
                {
                    string response;
                    // The tuple returns both the response and the license info read after
                    // registration, so the display below reflects the new state.
                    Tuple<string, ServerLicenseInfo> tuple = RegisterEval();
                    response = tuple.Item1;
                    serverLicenseInfo = tuple.Item2;
                    // Success is recognised only by the "successfully registered" substring. Any
                    // other text is printed as an error and stops before the edition display.
                    if (!response.Contains("successfully registered"))
                    {
                        OutputProvider.WriteErrorLine( response);
                        return;
                    }
                    if (isMachineRegistered)
                        OutputProvider.WriteWarning(  "\nThe registration type for the machine has been updated to " + RegisterAs.ToString() + ". This change requires a restart of all NCache services and caches for the updates to take effect.\n");
                    OutputProvider.WriteLine( response);

                    VerifyLicenseBase verifyLic = new VerifyLicenseBase();
                    verifyLic.OutputProvider = this.OutputProvider;
                    // Edition details are shown for the named Server, or for the IP the local
                    // service is bound to when no server was given.
                    verifyLic.DisplayEditionInformation(serverLicenseInfo._licenseType, serverLicenseInfo, (Server == null || Server.Equals("")) ? ToolsUtil.GetServiceBindedIP() : Server, false,provider);
                }
                catch (Exception e)
                {
                    // Any exception is reduced to its type name with a hint about administrative
                    // privileges, and the method returns.
                    OutputProvider.WriteErrorLine( "An error of type '" + e.GetType().ToString() + "' occured while registering this machine for evaluation. Please make sure that you run this command using administrative privileges.");
                    return;
                }
            }

            // After a remote registration the connection is disposed; on the local path only the
            // routing flag is cleared.
            if (this.cacheServer != null && registerThroughService)
            {
                this.cacheServer.Dispose();
            }
            else
            {
                registerThroughService = false;
            }
        }

        /// <summary>
        /// Skips the console prompt when ReRegisterMachine was supplied. "y" or "yes" in any case
        /// confirms, other non-empty input declines, and empty input returns false.
        /// </summary>
        private bool AskUserForReRegistration()
        {
            string userOption = string.Empty;
            if (ReRegisterMachine == null)
            {
                OutputProvider.WriteLine( "This machine is already registered as '" + GetRegistrationType() + "'. Converting the registration type will require restart of all NCache services and caches?");
                OutputProvider.WriteLine( "Are you sure you want to convert it to " + RegisterAs.ToString() + " (Y or N)?");
                userOption = System.Console.ReadLine();
            }
            if (userOption.ToLower() == "y" || userOption.ToLower() == "yes")
            {
                ReRegisterMachine = BinaryChoice.Yes;
            }
            else if (userOption != string.Empty)
            {
                ReRegisterMachine = BinaryChoice.No;
            }

            if (ReRegisterMachine == BinaryChoice.Yes)
            {
                isMachineRegistered = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the key, user details, the installation type from the pre-registration license
        /// info and the requested install mode. The remote path re-reads license info from the
        /// service, while the local path builds a new default instance.
        /// </summary>
        private Tuple<string, ServerLicenseInfo> RegisterEval()
        {
            string response;
            if (this.cacheServer != null && registerThroughService)
            {

                response = this.cacheServer.RegisterNCacheEvaluation(Key, Email, FirstName, LastName, Company, true, serverLicenseInfo.InstallationType, GetInstallMode(), null, false);
                serverLicenseInfo = this.cacheServer.GetServerLicenseInfo();
            }
            else
            {
                response = Alachisoft.NCache.Management.Util.LicensingHelper.RegisterNCacheEvaluation(Key, Email, FirstName, LastName, Company, true, serverLicenseInfo.InstallationType, GetInstallMode(), null, false);
                serverLicenseInfo = new ServerLicenseInfo();
            }

            return new Tuple<string, ServerLicenseInfo>(response, serverLicenseInfo); 

        }
        /// <summary>
        /// Called with paramter name as string
        /// </summary>
        public void InitializeCommandLinePrameters(string[] args)
        {
            object data = this;
            CommandLineArgumentParser.CommandLineParser(ref data, args);
        }
        /// <summary>
        /// Called on execution of Register-NCacheEvaluation cmdlet
        /// </summary>
        protected override void BeginProcessing()
        {
            // All work happens here. ProcessRecord is empty, so pipeline input causes no further
            // registrations.
            try
            {
                OutputProvider = new Alachisoft.NCache.Automation.ToolsOutput.PowerShellOutputConsole(this);
                TOOLNAME = "Register-NCacheEvaluation";
                ActivateNCache();
            }
            catch (Exception ex)
            {
                OutputProvider.WriteErrorLine(ex);
            }
        }

        /// <summary>
        /// Without RegisterAs this returns the current type, so no prompt occurs. Unlike
        /// Register-NCache, Developer is mapped, and unmatched values fall back to "Remote Client".
        /// </summary>
        string GetInstallMode()
        {
            if (RegisterAs == null)
                return GetRegistrationType();
            switch (RegisterAs)
            {
                case RegisterationType.CacheServer:
                    return "Cache Server";
                case RegisterationType.RemoteClient:
                    return "Remote Client";
                case RegisterationType.Developer:
                    return "Developer";
            }
            return "Remote Client";
        }
        /// <summary>
        /// A DEVELOPMENT license reports "Cache Server" before the provider is checked. Then the
        /// client and developer flags decide in that order, defaulting to "Cache Server".
        /// </summary>
        string GetRegistrationType()
        {
            if (serverLicenseInfo != null && serverLicenseInfo.LicenseType == LicenseManager.LicenseType.DEVELOPMENT)
                return "Cache Server";
            if (provider.IsClientInstallation)
                return "Remote Client";
            if (provider.IsDeveloperInstallation)
                return "Developer";

            return "Cache Server";
        }

        /// <summary>
        /// Called on pipeline input 
        /// </summary>
        protected override void ProcessRecord()
        {
        }
    }
}
