/*
 * Implements the Unregister-NCache cmdlet, which deactivates the installation for the given Key.
 * When Server is given, the request goes through that server's service; otherwise LicensingHelper
 * handles it locally. The message returned in either case is matched on its text to decide whether
 * it is printed as success or as an error.
 */
using System;
using System.Management.Automation;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.Util;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Tools.Common;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    [Cmdlet(VerbsLifecycle.Unregister, "NCache")]
    public class DeactivateNCacheBase : ToolsParametersBase.DeactivateNCacheParameters, IConfiguration
    {
        /// <summary>
        /// Used only when Server is given; ServerName and Port are set before connecting.
        /// </summary>
        private NCacheRPCService NCache = new NCacheRPCService("");
        private ICacheServer cacheServer;
        /// <summary>
        /// Set only after a connection succeeds, and used by DeactivateCache to pick remote or
        /// local deactivation.
        /// </summary>
        private bool unregisterThroughService = false;
      
        #region-----Interface Method (IConfiguration)-----

        #region-----Initialize Command Line Parameters-----

        public void InitializeCommandLinePrameters(string[] args)
        {
            object objectToAssignProperties = this;
            CommandLineArgumentParser.CommandLineParser(ref objectToAssignProperties, args); 
        }

        public bool ValidateParameters()
        {
            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);
            return true;
        }

        #endregion

        #region-----Core Method-----

        public void DeactivateNCache()
        {
            ValidateParameters();
            // Port is passed as given, and a failed connection stops the command before any
            // deactivation.
            if (Server != null && !Server.Equals(""))
            {
                NCache.ServerName = Server;
                NCache.Port = Port;
                try
                {
                    cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30));
                }
                catch (Exception)
                {
                    OutputProvider.WriteErrorLine("Error: NCache service could not be contacted on server.");
                    return;
                }
                this.unregisterThroughService = true;
            }

            string unsuccessMsg = DeactivateCache();

            // Success is judged by substring: an online run needs "SUCCESS", and an offline run
            // needs the request-code text, after which an extra note is printed; any other message
            // is printed as an error.
            if (OfflineDeactivate != true && unsuccessMsg.Contains("SUCCESS"))
            {
                OutputProvider.WriteLine(unsuccessMsg);
                return;
            }
            else if (OfflineDeactivate == true && unsuccessMsg.Contains("Copy the Deactivation Request Code"))
            {
                OutputProvider.WriteLine(unsuccessMsg);
                unsuccessMsg = "\nYour machine is deactivated but your licenses will not be released until you deactivate by visiting the URL";
                OutputProvider.WriteLine(unsuccessMsg);
                return;
            }
            else
            {
                OutputProvider.WriteErrorLine(unsuccessMsg);
            }
            
        }

        /// <summary>
        /// Both paths return message text rather than a status, and DeactivateNCache interprets it.
        /// </summary>
        private string DeactivateCache()
        {
            string errorMessage = "";

            if (this.unregisterThroughService)
            {
                errorMessage = cacheServer.DeactivateNCache(this.Key, OfflineDeactivate);
            }
            else
            {
                errorMessage = LicensingHelper.DeactivateNCache(this.Key, OfflineDeactivate);
            }
            return errorMessage;
        }

        #endregion

        #endregion


        #region--------Base Class Overridden Methode---------
        /// <summary>
        /// Sets output and tool name, then runs deactivation once; exceptions are printed.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                OutputProvider = new ToolsOutput.PowerShellOutputConsole(this);
                TOOLNAME = "Unregister-NCache";
                DeactivateNCache();
            }
            catch (Exception exc)
            {
                OutputProvider.WriteErrorLine(exc);
            }
        }
        
        protected override void ProcessRecord()
        {
        }
        #endregion
    }
}
