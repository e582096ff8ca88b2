/*
 * Starts an import of persistence data from a UNC path into a stopped persistence cache, then
 * reports the import's progress. ImportData tries the listed servers in order and uses the first
 * one that can be contacted and can read the path. On that server it checks the cache's
 * registration, topology, store type and running state, builds an encryption configuration if the
 * cache encrypts data, and asks the server to import. ProcessRecord then polls the job's
 * percentage every five seconds until it reaches 100, or until Ctrl+C sets stopProgressBar, which
 * stops the job. BeginProcessing and EndProcessing add and remove the Ctrl+C handler around this.
 */
using System;
using System.Management.Automation;
using System.Collections.Generic;
using System.Collections;
using Alachisoft.NCache.Config.NewDom;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Common.DataPersistence;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    [Cmdlet(VerbsData.Import, "NCachePersistenceData")]
    public class ImportNCachePersistenceDataBase : ImportNCachePersistenceDataParameters, IConfiguration
    {
        private NCacheRPCService NCache = new NCacheRPCService("");
        private static IOutputConsole logProvider;
        private string _userName = string.Empty;
        private string _password = string.Empty;
        private string operationServerName = string.Empty;
        private Config.NewDom.CacheServerConfig config;
        /// <summary>
        /// The server chosen in ImportData. ProcessRecord keeps using it to poll and stop the job,
        /// and disposes it at the end.
        /// </summary>
        private ICacheServer cacheServer;
        private CSVConfig csvConfig;
        /// <summary>
        /// Set by the Ctrl+C handler and read on each polling pass.
        /// </summary>
        bool stopProgressBar = false;
        /// <summary>
        /// The format reported by the server's read-access check, passed on unchanged to the
        /// import.
        /// </summary>
        EXIMFormat _format;
        private EncryptionConfiguration cacheEncryptionConfig;

        public void InitializeCommandLinePrameters(string[] args)
        {
            object arglist = this;
            Alachisoft.NCache.Tools.Common.CommandLineArgumentParser.CommandLineParser(ref arglist, args);
            logProvider = new CommandLineOutputConsole();
            OutputProvider.WriteLine("Done");
        }

        public bool ValidateParameters()
        {
            if (string.IsNullOrEmpty(this.CacheName))
            {
                OutputProvider.WriteErrorLine("Error: Cache name not specified.");
                return false;
            }
            if (string.IsNullOrEmpty(this.UNCPath))
            {
                OutputProvider.WriteErrorLine("Error: File Path not specified.");
                return false;
            }

            ToolsUtil.PrintLogo(OutputProvider, this.printLogo, "Import-NCachePersistenceData");
            return true;
        }


        public bool ImportData()
        {
            
            ArrayList list = null;


            if (!ValidateParameters())
            {
                return false;
            }


            // Without credentials, the shared-drive user name and password stay empty strings.
            if (this.UNCPathCredentials != null)
            {
                //Credentials for accessing shared drive.
                this._userName = UNCPathCredentials.UserName;
                this._password = UNCPathCredentials.GetNetworkCredential().Password;
             }


            // A port of -1 means none was given, so the default TCP or HTTP port is chosen by
            // UseTcp.
            if (this.Port != -1)
                NCache.Port = this.Port;

            if (this.Port == -1)
                NCache.Port = this.NCache.UseTcp? CacheConfigManager.NCacheTcpPort : CacheConfigManager.HttpPort;

            // Without a server list, the default service's ServerName is the only candidate.
            if (string.IsNullOrEmpty(this.Servers))
            {
                list = new ArrayList();  
                NCacheRPCService service = new NCacheRPCService("");
                list.Add(service.ServerName);
            }
            else
            {
                list = ToolsUtil.GetServers(Servers);
            }

            // Rows end at newlines, columns split on commas, and text is quoted with single
            // quotes.
            csvConfig = new CSVConfig();
            csvConfig.RowDelimeter = Delimeter.NewLine;
            csvConfig.ColumnDelimeter = Delimeter.Comma;
            csvConfig.TextQualifier = "'";

            // Counts the servers that fail the read-access check or cannot be contacted.
            int count = 0;
            foreach (object server in list)
            {
                // Each candidate server is contacted on the port resolved above.
                NCacheRPCService service = new NCacheRPCService(server.ToString()) { Port = NCache.Port };
                try
                {
                    cacheServer = service.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);
                }
                catch (Exception ex)
                {
                    WriteVerbose(String.Format("NCache service could not be contacted on server.Due to: {0}", ex.ToString()));
                    count++;
                    continue;
                }
                try
                {
                    // The server itself must be able to read the UNC path with the given
                    // credentials. The check also returns the data format used for the import.
                    _format = cacheServer.ValidateReadAccess(_userName, _password, UNCPath);
                    operationServerName = service.ServerName;

                }
                catch (Exception ex)
                {
                    OutputProvider.WriteErrorLine("Could not complete operation on " + service.ServerName + " because of the following error: " +  ex.Message);
                    count++;
                    cacheServer?.Dispose();
                    continue;
                    
                }


                // A failed check below throws out of ImportData at the first readable server, and
                // later servers are not tried.
                if (cacheServer != null)
                {
                    config = cacheServer.GetNewConfiguration(CacheName);
                    if (config == null)
                    {
                        throw new Exception("Specified cache is not registered on the given server.");
                    }
                    
                    if (config.CacheSettings.CacheTopology.Topology.Equals("local-cache", StringComparison.OrdinalIgnoreCase))
                    { 
                        throw new Exception("Import is not supported for local-cache topology.");
                    }

                    if (!(config.Store.Equals("distributed-cache-persistence")))
                    {
                        throw new Exception("Specified cache is not peristence cache. This command is only valid for " + ToolsUtil.GetStoreDisplayName("distributed-cache-persistence", string.Empty).ToLower() + ".");
                    }
                    
					if (cacheServer.IsRunning(CacheName))
                    {
                        throw new Exception(CacheName + " is running on " + cacheServer.GetClusterIP() + ". Stop the cache first and try again.");
                    }
                    
                    //Get the cache encryption setting provide if any
                    if (config.CacheSettings.Encryption != null && config.CacheSettings.Encryption.Enabled == true)
                    {
                        // The key and provider are passed to the import as a nested dictionary
                        // under "encryption". Without encryption, cacheEncryptionConfig stays
                        // null.
                        IDictionary encryptionProperties = new Dictionary<string, string>();
                        encryptionProperties.Add("key", config.CacheSettings.Encryption.Key);
                        encryptionProperties.Add("provider", config.CacheSettings.Encryption.Provider);

                        IDictionary configProperties = new Dictionary<string, IDictionary>();
                        configProperties.Add("encryption", encryptionProperties);
                        
                        cacheEncryptionConfig = new Common.DataPersistence.EncryptionConfiguration(CacheName, configProperties);
                       
                    }


                    // The first server that passes every check is used, and later entries are
                    // never contacted.
                    break;
                }
            }
            if (cacheServer == null)
            {
                throw new Exception("NCache service could not be contacted on specified servers.");
            }

            // Every listed server failed the read-access check or could not be contacted, and each
            // read-access failure was already printed.
            if (list.Count  == count ) //if all nodes gave error.. return false
            {
                return false;
            }

            // The import uses the persistence settings from the cache's own configuration.
            CacheDataPersistence persistenceOptions = config.CacheSettings.DataPersistence;

            // ProcessRecord later reads this job's progress from the same cacheServer.
            cacheServer.ImportPersistenceData(cacheEncryptionConfig, _userName, _password, CacheName, persistenceOptions, UNCPath, _format, csvConfig);

            return true;
        }

        protected override void ProcessRecord()
        {
            
            try
            {
                if (!ImportData())
                    return;

                else
                {
                    
                    OutputProvider.WriteLine("Import operation of '" + this.CacheName + "' on server '"  + operationServerName + "' started at " +  DateTime.Now.ToString("HH:mm:ss tt") );

                    ProgressBarResult result = new ProgressBarResult();

                    ProgressRecord record = new ProgressRecord(1, "Importing","Progress:");
                    // There is no increment. Each pass reads the percentage from the server, and
                    // the loop ends once that value reaches 100.
                    for (int progress = 0; progress < 100;)
                    {
                        // The flag is checked at the top of each pass, so a stop can take effect
                        // up to five seconds after Ctrl+C.
                        if (stopProgressBar)
                        {
                            cacheServer.StopMigrationJob(this.CacheName);
                            OutputProvider.WriteLine("Import operation of '" + this.CacheName + "' on server '" + operationServerName + "' stopped at " + DateTime.Now.ToString("HH:mm:ss tt"));
                            return;
                        }

                        progress = cacheServer.GetMigrationJobPercentage(this.CacheName).Percentage;

                        record.PercentComplete = progress;
                        record.StatusDescription = progress.ToString() + "%";
                        WriteProgress(record);
                        System.Threading.Thread.Sleep(5000);
                        
                    }

                    OutputProvider.WriteLine("Import operation of '" + this.CacheName + "' on server '" + operationServerName + "' completed at " + DateTime.Now.ToString("HH:mm:ss tt"));
                    return;
                }
                
            }
            catch (Exception e)
            {
                OutputProvider.WriteErrorLine("Error: {0}", e.Message);
            }
            finally
            {
                // Releases the chosen server connection whether the import completed, stopped or
                // failed.
                if (cacheServer != null)
                    cacheServer.Dispose();
            }
        }

        /// <summary>
        /// Runs on Ctrl+C. It only raises the flag and leaves stopping the job to the polling loop.
        /// </summary>
        public void ClosePowershell(object sender, ConsoleCancelEventArgs args)
        {
            stopProgressBar = true;
        }

		

        #region CmdLet Overrides

        protected override void BeginProcessing()
        {
            // The handler is removed again in EndProcessing, so it does not stay attached once the
            // cmdlet finishes.
            Console.CancelKeyPress += new ConsoleCancelEventHandler(ClosePowershell);
            OutputProvider = new PowerShellOutputConsole(this);
        }

        protected override void EndProcessing()
        {
            Console.CancelKeyPress -= ClosePowershell;
        }

        #endregion
    }
}
