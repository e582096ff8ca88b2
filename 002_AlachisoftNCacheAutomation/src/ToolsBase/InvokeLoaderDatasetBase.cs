/*
 * Asks a running cache to refresh one of its startup-loader datasets through the NCache service.
 * InvokeDataset resolves the server and port and connects. It then checks, in order, that the
 * cache is registered, not in-process and running, that its loader is enabled, and, when the
 * loader has tags, that the dataset is among them. The first failed check is printed as an error;
 * otherwise the service's reply string is printed as it is. The cmdlet runs all of this in
 * BeginProcessing.
 */
using System;
using System.Management.Automation;
using Alachisoft.NCache.Config.Dom;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Tools.Common;
using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    [Cmdlet(VerbsLifecycle.Invoke, "RefresherDataset")]
    public class InvokeLoaderDatasetBase : InvokeLoaderDatasetParametersBase, IConfiguration
    {
        private NCacheRPCService NCache = new NCacheRPCService("");
        private ToolOperations toolOp = new ToolOperations();
        /// <summary>
        /// Routes errors through the static logProvider, which BeginProcessing or
        /// InitializeCommandLinePrameters assigns.
        /// </summary>
        private LogErrors logErr = new LogErrors(PrintMessage);
        private static IOutputConsole logProvider;
        private bool isSuccessful = false;

        private static void PrintMessage(string msg)
        {
            logProvider.WriteErrorLine(msg);
        }

        public bool ValidateParameters()
        {
            if (string.IsNullOrEmpty(this.CacheName))
            {
                this.OutputProvider.WriteErrorLine("Error: Cache name not specified.");
                return false;
            }
            if (string.IsNullOrEmpty(this.Dataset))
            {
                this.OutputProvider.WriteErrorLine("Error: Dataset is not specified.");
                return false;
            }

            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);

            return true;
        }

        
        public void InitializeCommandLinePrameters(string[] args)
        {
            object arglist = this;
            Alachisoft.NCache.Tools.Common.CommandLineArgumentParser.CommandLineParser(ref arglist, args);
            logProvider = new CommandLineOutputConsole();
        }

        public void InvokeDataset()
        {
            try
            {
                if (!ValidateParameters())
                {
                    return;
                }

                // A port of -1 means none was given, so the default TCP or HTTP port is chosen by
                // UseTcp. An explicit port replaces it below.
                if (this.Port == -1)
                    NCache.Port = this.NCache.UseTcp ? CacheConfigManager.NCacheTcpPort : CacheConfigManager.HttpPort;

                if (this.Server != null && this.Server != string.Empty)
                {
                    NCache.ServerName = Server;
                }

                if (this.Port != -1)
                    NCache.Port = this.Port;

                ICacheServer cacheServer = null;
                try
                {
                    // Waits up to 30 seconds. A failure is reported as an unreachable service and
                    // ends the command.
                    cacheServer = NCache.GetCacheServer(TimeSpan.FromSeconds(30), true);
                }
                catch (Exception)
                {
                    OutputProvider.WriteErrorLine("Error: NCache service could not be contacted on server.");
                    return;
                }

                if (cacheServer != null)
                {
                    byte[] userIdBytes = null;
                    byte[] passwBytes = null;
                    // encrypting user and password in case of remote refresh
                    if (UserId != string.Empty && Password != string.Empty)
                    {
                        userIdBytes = EncryptionUtil.Encrypt(UserId);
                        passwBytes = EncryptionUtil.Encrypt(Password);
                    }

                    Config.NewDom.CacheServerConfig newdom = cacheServer.GetNewConfiguration(CacheName);
                    Config.NewDom.CacheServerConfig config = cacheServer.GetNewConfiguration(CacheName);
                    ToolsUtil.VerifyClusterConfigurations(config, CacheName);
                    // The checks run in order, and the first failure throws into the catch below,
                    // which prints only its message.
                    if (config == null)
                    {
                        throw new Exception("Specified cache is not registered on the given server. Please register the specified cache to run the tool successfully");
                    }
                    else if (config.CacheSettings.InProc == true)
                    {
                        throw new Exception("This tool is not supported for inproc caches.");
                    }
                    else if (!cacheServer.IsRunning(CacheName))
                    {
                        throw new Exception("'" + CacheName + "' is not running on [" + NCache.ServerName + "].");
                    }
                    else if (!config.CacheSettings.CacheLoader.Enabled)
                    {
                        throw new Exception("CacheLoader is not enabled for the specified cache.Please enable cache loader on the specified cache to run the tool successfully");
                    }
                    else if (config.CacheSettings.CacheLoader.Tags != null)
                    {
                        bool isDataSetFound = false;
                        foreach (LoaderTag tag in config.CacheSettings.CacheLoader.Tags.DistributionHints)
                        {
                            // The comparison ignores case, so a Dataset of "Products" matches a
                            // hint named "products".
                            if (string.Compare(tag.Name, Dataset, true) == 0)
                            {
                                isDataSetFound = true;
                            }
                        }
                        if (!isDataSetFound)
                        {
                            throw new Exception("Dataset: " + Dataset + " is not configured against the specified cache " + CacheName);
                        }
                    }
                    // Credentials are sent as null when either value was empty. The returned text
                    // is the only success output.
                    string result = cacheServer.InvokeDataset(Dataset, RefreshPreference, CacheName, userIdBytes, passwBytes);
                    OutputProvider.WriteLine(result);

                }
            }
            catch (Exception ex)
            {
                OutputProvider.WriteErrorLine("Error: {0}", ex.Message);
            }
            finally
            {
                // Disposed on every path, including the early returns above.
                NCache.Dispose();
            }
        }

        #region CmdLet Overrides
        /// <summary>
        /// All work runs here, once per invocation. Anything that escapes InvokeDataset is printed
        /// instead of being rethrown.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                this.OutputProvider = new PowerShellOutputConsole(this);
                logProvider = new PowerShellOutputConsole(this);
                this.TOOLNAME = "Invoke-RefresherDataset";
                InvokeDataset();
            }
            catch (Exception ex)
            {
                OutputProvider.WriteErrorLine(ex);
            }
        }
        #endregion

    }
}
