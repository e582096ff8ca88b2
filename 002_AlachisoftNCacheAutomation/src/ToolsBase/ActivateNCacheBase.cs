/*
 * Runs a PowerShell cmdlet that activates a license key or an evaluation-extension key, either
 * through a remote cache service or on the local machine. BeginProcessing creates the output
 * console and calls ActivateNCache, which validates parameters, picks the remote or local path,
 * and checks whether the current registration type matches the requested install mode, prompting
 * the user if not. ActivateCache then sends the collected fields to the chosen target, and the
 * returned text decides what is printed. The fields cacheServer, registerThroughService,
 * serverLicenseInfo and provider are filled in ActivateNCache, so ActivateCache,
 * GetRegistrationType and GetInstallMode depend on that setup having run first.
 */
using System;
using System.Management.Automation;
using System.Collections;
using Alachisoft.NCache.Tools.Common;
using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Licensing;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Common;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    /// <summary>
    /// Class that handles the functionality of Activate NCache cmdlet
    /// </summary>
    [Cmdlet(VerbsLifecycle.Register, "NCache")]
    public class ActivateNCacheBase : ActivateNCacheParameters, IConfiguration
    {
        /// <summary>
        /// Remote service connection; assigned only when Server is given, otherwise it stays null.
        /// </summary>
        ICacheServer cacheServer;
        /// <summary>
        /// Accepted lengths for Key; extension keys bypass these and are checked separately against
        /// a length of 13.
        /// </summary>
        internal const int CLOUD_ACTIVATION_KEY_LENGTH = 36;
        internal const int LICENSE_KEY_LENGTH = 24;
        /// <summary>
        /// Created with an empty server name; ActivateNCache overwrites ServerName and Port before
        /// connecting.
        /// </summary>
        private NCacheRPCService NCache = new NCacheRPCService("");
        /// <summary>
        /// Becomes true only after a remote connection and both queries succeed, and it routes
        /// ActivateCache to the remote service instead of the local helper.
        /// </summary>
        bool registerThroughService = false;
        /// <summary>
        /// Read by GetRegistrationType and the trial check; the local path fills it with a new
        /// default instance.
        /// </summary>
        ServerLicenseInfo serverLicenseInfo;
        /// <summary>
        /// Set when the user confirms reregistration, so the restart warning is printed after
        /// activation.
        /// </summary>
        bool isMachineRegistered = false;
        /// <summary>
        /// Read unconditionally by GetRegistrationType, so it must be assigned before that method
        /// is called.
        /// </summary>
        InstallationTypeProvider provider;
        /// <summary>
        /// Validates parameters specifed to the cmdlet
        /// </summary>
        public bool ValidateParameters()
        {
            // The logo is printed before any check, so it appears even when validation fails.
            ToolsUtil.PrintLogo(OutputProvider, this.printLogo, this.TOOLNAME);

            
            // Completing an offline activation with an authorization code needs none of the other
            // fields, so it returns before the key and name checks.
            if (this.OfflineActivate && !string.IsNullOrEmpty(this.AuthCode))
                return true;
            

            if (string.IsNullOrEmpty(this.Key))
            {
                OutputProvider.WriteErrorLine("{0}Key must be specified.{0}", System.Environment.NewLine);
                return false;
            }

            if (!IsValidKeyType(this.KeyType))
            {
                OutputProvider.WriteErrorLine( "{0}Invalid KeyType specified.{0}", System.Environment.NewLine);
                return false;
            }

                

            // A key of length 24 or 36 passes here. An extension key of any length is let through
            // to the next check, while a 13-character License key is rejected here.
            if (this.Key.Length != LICENSE_KEY_LENGTH && this.Key.Length != CLOUD_ACTIVATION_KEY_LENGTH)
            {
                if (!KeyType.Equals(KeyTypeParam.Extension))
                {
                    OutputProvider.WriteErrorLine( "{0}Invalid key specified.{0}", System.Environment.NewLine);
                    return false;
                }
            }

            // Extension keys must be exactly 13 characters, so a 24-character key typed as
            // Extension fails here.
            if (KeyType.Equals(KeyTypeParam.Extension) && Key.Length != 13)
            {
                OutputProvider.WriteErrorLine( "{0}Invalid key specified.{0}", System.Environment.NewLine);
                return false;
            }
            
            // Environment is required for License keys only.
            if (string.IsNullOrEmpty(this.Environment))
            {
                if (!KeyType.Equals(KeyTypeParam.Extension))
                {
                    OutputProvider.WriteErrorLine("{0}Environment name must be specified.{0}", System.Environment.NewLine);
                    return false;
                }
            }

            // Name and email checks apply to both key types, and the first missing field decides
            // which message is shown.
            if (this.FirstName.Length == 0)
            {
                OutputProvider.WriteErrorLine( "{0}First Name must be specified{0}", System.Environment.NewLine);
                return false;
            }

            if (this.LastName.Length == 0)
            {
                OutputProvider.WriteErrorLine( "{0}Last Name must be specified{0}", System.Environment.NewLine);
                return false;
            }

            if (this.Email.Length == 0)
            {
                OutputProvider.WriteErrorLine( "{0}Email must be specified{0}", System.Environment.NewLine);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Command that registers NCache product
        /// </summary>
        public void ActivateNCache()
        {
            // Validation has already written its own error message, so the method just stops.
            if (!ValidateParameters())
                return;

           
            // A non-empty Server selects the remote path; a null or empty one means activation on
            // this machine.
            if (this.Server != null && !this.Server.Equals(""))
            {
                this.NCache.ServerName = this.Server;
                this.NCache.Port = this.Port;
                try
                {
                    // Waits up to 30 seconds to connect. A failure in the connection or in either
                    // query is reported as one error, and the method aborts.
                    this.cacheServer = this.NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30));
                    serverLicenseInfo = this.cacheServer.GetServerLicenseInfo();
                    provider = this.cacheServer.GetInstallationTypeProvider();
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

            // Prompts when the machine holds a non-trial license, this is not a reactivation, and
            // the requested mode differs from the current type. For example, current "Remote
            // Client" with RegisterAs CacheServer gives "Cache Server", so the user is asked.
            if (serverLicenseInfo.LicenseType != LicenseManager.LicenseType.TRIAL && !this.Reactivate && !GetRegistrationType().Equals(GetInstallMode()))
            {
                if (!AskUserForReRegistration())
                    return;
            }

            // During reactivation the registration type is fixed, so any mismatch aborts.
            if (!GetRegistrationType().Equals(GetInstallMode()) && this.Reactivate == true)
            {
                OutputProvider.WriteErrorLine("Machine is activated with " + GetRegistrationType() + " and cannot be changed at the time of reactivation.");
                return;
            }
            string response = null;

                response = ActivateCache();



            // The warning names RegisterAs because the mode only changes when the user confirmed a
            // different type.
            if (isMachineRegistered)
                OutputProvider.WriteWarning("\nThe registration type for the machine has been updated to " + RegisterAs.ToString() + ". This change requires a restart of all NCache services and caches for the updates to take effect.");

            // Success is recognised only by these substrings in the returned text, and matching
            // text is printed as normal output.
            if (response.Contains("SUCCESS") || response.Contains("Your TRIAL License of NCache has been activated.") || response.Contains("FREE evaluation") || response.Contains("License registration is only supported on cache servers"))
            {
                OutputProvider.WriteLine(response);
            }
            else if (this.OfflineActivate && response.Contains("Following is an"))
            {
 

                // An offline request returns a URL block. That block is printed first, and then
                // instructions chosen by key type are printed after it.
                if (KeyType.Equals(KeyTypeParam.Extension))
                {
                    OutputProvider.WriteLine(response);
                    response = "\nPlease copy it to another computer that has Internet access and open that URL to receive an \"Evaluation Extension Authorization Code\", copy that Evaluation Extension Authorization Code back to this computer and complete your Evaluation Extension using following command.\n\nRegister-NCache -AuthCode <Evaluation Extension Authorization Code> -OfflineActivate\n";
                }
                else if (KeyType.Equals(KeyTypeParam.License))
                {
                    OutputProvider.WriteLine(response);
                    response = "\nPlease copy it to another computer with Internet access, open that URL to obtain \"Activation Authorization Code\", copy that Activation Authorization Code back to this computer and complete your Activation using following command.\n\nRegister-NCache -AuthCode <Activation Authorization Code> -OfflineActivate\n";
                }
                OutputProvider.WriteLine(response);
            }
            else
            {
                // Any other response is treated as an error message.
                OutputProvider.WriteErrorLine(response);
            }
        }

        /// <summary>
        /// Both targets receive the same fields. Only the flag after Clients differs (true for
        /// Extension, false for License), and GetInstallMode is passed as the requested
        /// registration type.
        /// </summary>
        private string ActivateCache()
        {
            string response = "";
            if (registerThroughService) // Use Service
            {
                if (KeyType.Equals(KeyTypeParam.Extension))
                {
                    response = this.cacheServer.ActivateNCache(Key, FirstName, LastName, Email, Company, Address, State, Country, Phone, ZipCode, City, AuthCode, Reactivate, OfflineActivate, Environment, Clients, true, GetInstallMode());
                }
                else if (KeyType.Equals(KeyTypeParam.License))
                {
                    response = this.cacheServer.ActivateNCache(Key, FirstName, LastName, Email, Company, Address, State, Country, Phone, ZipCode, City, AuthCode, Reactivate, OfflineActivate, Environment, Clients, false, GetInstallMode());
                }
            }
            else
            {
                if (KeyType.Equals(KeyTypeParam.Extension))
                {
                    response = Alachisoft.NCache.Management.Util.LicensingHelper.ActivateNCache(Key, FirstName, LastName, Email, Company, Address, State, Country, Phone, ZipCode, City, AuthCode, Reactivate, OfflineActivate, Environment, Clients, true, GetInstallMode());
                }
                else if (KeyType.Equals(KeyTypeParam.License))
                {
                    response = Alachisoft.NCache.Management.Util.LicensingHelper.ActivateNCache(Key, FirstName, LastName, Email, Company, Address, State, Country, Phone, ZipCode, City, AuthCode, Reactivate, OfflineActivate, Environment, Clients, false, GetInstallMode());
                }
            }

            return response;
        }

        /// <summary>
        /// Fills this object's parameter properties from raw string arguments by handing the parser
        /// a reference to itself.
        /// </summary>
        public void InitializeCommandLinePrameters(string[] args)
        {
            object data = this;
            CommandLineArgumentParser.CommandLineParser(ref data, args);
        }
        /// <summary>
        /// Called on execution of Register-NCache cmdlet
        /// </summary>
        protected override void BeginProcessing()
        {
            // All the work happens here. ProcessRecord is empty, so pipeline input does not
            // trigger more activations.
            try
            {
                OutputProvider = new Alachisoft.NCache.Automation.ToolsOutput.PowerShellOutputConsole(this);
                TOOLNAME = "Register-NCache";
                ActivateNCache();
            }
            catch (Exception ex)
            {
                // Exceptions are written through the output provider instead of being rethrown to
                // PowerShell.
                OutputProvider.WriteErrorLine(ex);
            }
            
        }


        /// <summary>
        /// Called on pipeline input 
        /// </summary>
        protected override void ProcessRecord()
        {
        }

        /// <summary>
        /// Returns the second dash-separated part of the edition ID, so "A-B-C" gives "B". It
        /// returns null when the license or its edition ID is null.
        /// </summary>
        private string InstallationType()
        {
            ServerLicenseInfo license;
            if (this.cacheServer != null && registerThroughService)
            {
                license = this.cacheServer.GetServerLicenseInfo();
            }
            else
            {
                LicenseManager.LicenseMode(null);
                license = new ServerLicenseInfo();
            }
            if (license == null || license._editionID?.Split('-')[1] == null)
            {
                return null;
            }
            return license._editionID.Split('-')[1];
        }

        /// <summary>
        /// Only Extension and License are accepted key types.
        /// </summary>
        private bool IsValidKeyType(KeyTypeParam KeyType)
        {
            ArrayList validKeyTypes = new ArrayList { KeyTypeParam.Extension, KeyTypeParam.License };
            if (validKeyTypes.Contains(KeyType))
                return true;
            return false;

        }

        /// <summary>
        /// Prompts only when ReRegisterMachine was not already supplied. "y" or "yes" in any case
        /// sets Yes, other non-empty input sets No, and empty input leaves it unset, which returns
        /// false.
        /// </summary>
        private bool AskUserForReRegistration()
        {
            string userOption = string.Empty;
            if (ReRegisterMachine == null)
            {
                OutputProvider.WriteLine("This machine is already registered as NCache " + GetRegistrationType() + ". Are you sure you want to reregister it (Y or N)?");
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
        /// A DEVELOPMENT license is reported as "Cache Server" before the provider is checked.
        /// Otherwise the provider's client or developer flags decide, with "Cache Server" as the
        /// default.
        /// </summary>
        string GetRegistrationType()
        {
            if(serverLicenseInfo != null && serverLicenseInfo.LicenseType == LicenseManager.LicenseType.DEVELOPMENT)
                return "Cache Server";
            if (provider.IsClientInstallation)
                return "Remote Client";
            if (provider.IsDeveloperInstallation)
                return "Developer";

            return "Cache Server";
        }

        /// <summary>
        /// Without RegisterAs this returns the current registration type, so the mismatch checks in
        /// ActivateNCache cannot trigger. Unmapped values fall back to "Cache Server".
        /// </summary>
        string GetInstallMode()
        {
            if (RegisterAs == null)
                return GetRegistrationType();

            if(RegisterAs != null )
            {
                switch(RegisterAs)
                {
                    case ActivationRegisterationType.CacheServer:
                        return "Cache Server";
                    case ActivationRegisterationType.RemoteClient:
                        return "Remote Client";
                }
            }

            return "Cache Server";
        }


    }
}
