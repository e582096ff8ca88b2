/*
 * Runs a server-side export of a persistence cache's data to a UNC path, or a listing of its
 * stored user data types, as a migration job on one chosen server. ProcessRecord calls
 * ExportPersistenceData, which uses ExportUtil to build the server list and pick the first server
 * that can write to the path and hosts a suitable cache, and then starts the export there.
 * ProcessRecord then polls the job's percentage every five seconds and reports PowerShell
 * progress. Polling stops when the job reaches 100 or when Ctrl+C sets stopProgressBar, which
 * stops the job. The connection is disposed when processing ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Threading;
using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Common.DataPersistence;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Config.NewDom;
using Alachisoft.NCache.Tools.Common;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    [Cmdlet(VerbsData.Export, "NCachePersistenceData")]
    public class ExportNCachePersistenceDataBase : ExportNCachePersistenceDataParameters, IConfiguration
    {
        private NCacheRPCService NCache = new NCacheRPCService("");
        private string _userName = string.Empty;
        private string _password = string.Empty;
        /// <summary>
        /// Static, so it is shared by every instance of the cmdlet.
        /// </summary>
        private static IOutputConsole logProvider;
        private CacheServerConfig config;
        private ICacheServer cacheServer;
        CSVConfig csvConfig;
        /// <summary>
        /// Set by the Ctrl+C handler and checked once per pass of the polling loop in
        /// ProcessRecord.
        /// </summary>
        bool stopProgressBar;
        /// <summary>
        /// Server chosen by ValidateWriteAccessAndConfiguration, used in the status messages.
        /// </summary>
        string operationServerName = string.Empty;

        public void InitializeCommandLinePrameters(String[] args)
        {
            object o = this;
            CommandLineArgumentParser.CommandLineParser(ref o, args);

            logProvider = new CommandLineOutputConsole();
            OutputProvider.WriteLine("Done");
        }

        public bool ValidateParameters()
        {
            if (string.IsNullOrEmpty(CacheName))
            {
                OutputProvider.WriteErrorLine("Error: Cache name not specified.");
                return false;
            }
            // The path is required unless ShowAllTypes is set.
            if (!ShowAllTypes && string.IsNullOrEmpty(UNCPath))
            {
                OutputProvider.WriteErrorLine("Error: File Path not specified.");
                return false;
            }

            // The logo is printed only after both checks pass.
            ToolsUtil.PrintLogo(OutputProvider, printLogo, "Export-NCachePersistenceData");
            return true;
        }

        public bool ExportPersistenceData()
        {
            // Without UNC credentials, the user name and password stay empty.
            if (UNCPathCredentials != null)
            {
                _userName = UNCPathCredentials.UserName;
                _password = UNCPathCredentials.GetNetworkCredential().Password;
            }

            // Built after the credentials are read, because it copies them at construction.
            // WriteVerbose is handed in for reporting servers that cannot be reached.
            ExportUtil exportUtil = new ExportUtil(CacheName, UNCPath, _userName, _password, IncludeMetadata, OutputProvider,Type, WriteVerbose);

            if (!ValidateParameters())
            {
                return false;
            }
            // A Port of -1 means no port was given. The NCache TCP port is used when the service
            // uses TCP, otherwise the HTTP port.
            if (Port != -1)
            {
                NCache.Port = Port;
            }
            if (Port == -1)
            {
                NCache.Port = NCache.UseTcp ? CacheConfigManager.NCacheTcpPort : CacheConfigManager.HttpPort;
            }

            // An empty Server value falls back to the ServerName of an NCacheRPCService created
            // with an empty name.
            ArrayList servers = exportUtil.GetServersList(Server);

            Alachisoft.NCache.Config.NewDom.CacheDataPersistence persistenceSettings = null;

            // Checks the listed servers in turn. It leaves cacheServer set to the first server
            // that passes and persistenceSettings taken from that server's configuration, and
            // returns an empty name when none passes. It throws when no connection was obtained,
            // or when the cache is missing, local, or not a persistence cache.
            operationServerName = exportUtil.ValidateWriteAccessAndConfiguration(ref cacheServer, servers,
                ref persistenceSettings, NCache.Port);

            // Each failure was already printed.
            if (operationServerName == string.Empty)
            {
                return false;
            }

                // Starts the job on the chosen server with the persistence settings read from its
                // configuration. ProcessRecord then tracks the job by its id.
                cacheServer.ExportPersistenceData(_userName, _password, CacheName, persistenceSettings, UNCPath,
                Type, ShowAllTypes, IncludeMetadata);
            
            return true;
        }




        /// <summary>
        /// A null or empty list prints a single message instead of an empty heading.
        /// </summary>
        private void PrintAllDataTypes(List<string> list)
        {
            if ((list == null) || (list.Count == 0))
            {
                OutputProvider.WriteLine("There are no user data types stored in '" + CacheName + "'");
                return;
            }
            OutputProvider.WriteLine("User data types  stored in '" + CacheName + "' :");
            foreach (string dataType in list)
            {
                OutputProvider.WriteLine(" - " + dataType);
            }
        }
        protected override void ProcessRecord()
        {
            try
            {
                // For example, cache "demo" gives the id "demo-ExportPersistenceData". The same id
                // is used both to poll and to stop the job.
                string jobId = CacheName + "-" + "ExportPersistenceData";
                ProgressBarResult progressBarResult = new ProgressBarResult();

                // A false result has already printed its reason, and the finally block still runs.
                if (ExportPersistenceData() == false)
                {
                    return;
                }

                int progress = 0;
                ProgressRecord progressRecord;

                if (!ShowAllTypes)
                {
                    OutputProvider.WriteLine("Export operation of '" + CacheName + "' on server '" +
                                             operationServerName + "' started at " + DateTime.Now.ToString("HH:mm:ss tt"));
                    progressRecord = new ProgressRecord(1, "Exporting", "Progress:");
                }
                else
                {
                    OutputProvider.WriteLine("Showing all types of '" + CacheName + "' on server '" +
                                             operationServerName + "'");
                    progressRecord = new ProgressRecord(1, "Processing", "Progress:");
                }

                // Progress starts at 0, so the loop polls at least once and progressBarResult
                // always holds a server result before the types are printed.
                while (progress < 100)
                {
                    // Ctrl+C is noticed at most one sleep later, about five seconds. The job is
                    // stopped on the server before returning.
                    if (stopProgressBar)
                    {
                        cacheServer.StopMigrationJob(jobId);
                        if (!ShowAllTypes)
                        {
                            OutputProvider.WriteLine("Export operation of '" + CacheName + "' on server '" +
                                                     operationServerName + "' stopped at " +
                                                     DateTime.Now.ToString("HH:mm:ss tt"));
                        }
                        return;
                    }
                    progressBarResult = cacheServer.GetMigrationJobPercentage(jobId);
                    progress = progressBarResult.Percentage;
                    progressRecord.PercentComplete = progress;
                    progressRecord.StatusDescription = progress.ToString() + "%";
                    WriteProgress(progressRecord);
                    // A 5000 ms interval means a 10-minute job is polled about 120 times.
                    Thread.Sleep(5000);
                }

                if (ShowAllTypes)
                {
                    // The type list comes from the last poll, the one that reported 100 or more.
                    PrintAllDataTypes(progressBarResult.AllUserDataTypes);
                }

                if (!ShowAllTypes)
                {
                    OutputProvider.WriteLine("Export operation of '" + CacheName + "' on server '" +
                                             operationServerName + "' completed at " + DateTime.Now.ToString("HH:mm:ss tt"));
                }


            }
            catch (Exception exception)
            {
                OutputProvider.WriteErrorLine("Error: {0}", exception.Message);
            }
            finally
            {
                // Runs on every exit path, including early returns and caught exceptions.
                if (cacheServer != null)
                    cacheServer.Dispose();
            }
        }

        /// <summary>
        /// Only raises the flag; the polling loop does the stopping.
        /// </summary>
        public void ClosePowershell(object sender, ConsoleCancelEventArgs args)
        {
            stopProgressBar = true;
        }
        protected override void BeginProcessing()
        {
            // Subscribed here and removed in EndProcessing, so the handler does not outlive the
            // cmdlet.
            Console.CancelKeyPress += ClosePowershell;
            OutputProvider = new PowerShellOutputConsole(this);
        }

        protected override void EndProcessing()
        {
            Console.CancelKeyPress -= ClosePowershell;
        }
    }

    class ExportUtil
    {
        private string _cacheName = string.Empty;
        private string _uncPath = string.Empty;
        private string _userName = string.Empty;
        private string _password = string.Empty;
        private bool _includeMetadata = true;

        string _type;
        private CacheServerConfig config;
        /// <summary>
        /// Static, so each new ExportUtil replaces the console used by all instances.
        /// </summary>
        private static IOutputConsole OutputProvider;
        Action<string> _writeVerbose;
        public ExportUtil(string cacheName, string uncPath, string userName, string password, bool includeMetadata,IOutputConsole outputProvider,string type,Action<string> writeVerbose)
        {
            _cacheName = cacheName;
            _uncPath = uncPath;
            _userName = userName;
            _password = password;
            _includeMetadata = includeMetadata;
            _type = type;
            OutputProvider = outputProvider;
            _writeVerbose = writeVerbose;
        }
        public ArrayList GetServersList(string Servers)
        {
            ArrayList servers = new ArrayList();

            if (string.IsNullOrEmpty(Servers))
            {
                NCacheRPCService NCache = new NCacheRPCService("");
                servers.Add(NCache.ServerName);
            }
            else
            {
                servers = ToolsUtil.GetServers(Servers);
            }

            return servers;
        }

        public string ValidateWriteAccessAndConfiguration(ref ICacheServer cacheServer, ArrayList servers,
            ref Config.NewDom.CacheDataPersistence persistenceSettings, long port)
        {
            string operationServerName = string.Empty;

            CacheServerConfig configLocal;
            // Only write-access failures are counted, so unreachable servers keep the count below
            // the server total. For example, 2 servers, one unreachable and one failing, give a
            // count of 1, yet the result is still empty because operationServerName is never set.
            int exceptionCounter = 0;

            // Stops at the first success. Unreachable servers are reported only as verbose output
            // and are not counted as failures.
            foreach (var targetMigrationServer in servers)
            {
                NCacheRPCService NCache = new NCacheRPCService(targetMigrationServer.ToString()) { Port = port };
                
                     try
                    {
                        // Waits up to 30 seconds. If this throws, cacheServer keeps whatever it
                        // held before.
                        cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);
                    }
                     catch (Exception exception)
                     {
                         _writeVerbose(string.Format("NCache service could not be contacted on server.Due to: {0}",exception)); 
                         continue;
                     }

                    try
                    {
                        cacheServer.ValidateWriteAccess(_userName,_password,_uncPath);
                        // If a configuration check below throws, the whole search ends and later
                        // servers are not tried.
                        operationServerName = NCache.ServerName;
                    }
                    catch (Exception e)
                    {
                        OutputProvider.WriteErrorLine("Could not complete operation on " + NCache.ServerName +
                                                      " because of the following error: " + e.Message);
                        // Counts write-access failures, which includes a connection that came back
                        // null. The configuration checks below are skipped for this server, and its
                        // connection is released.
                        exceptionCounter++;
                        cacheServer?.Dispose();
                        continue;
                    }


                if (cacheServer != null)
                {
                    configLocal = cacheServer.GetNewConfiguration(_cacheName);
                    if (configLocal == null)
                    {
                        throw new Exception("Specified cache is not registered on the given server.");
                    }
                    // The topology name is compared ignoring case; the store name below is
                    // compared exactly.
                    if (configLocal.CacheSettings.CacheTopology.Topology.Equals("local-cache",
                        StringComparison.OrdinalIgnoreCase))
                    {
                        throw new Exception("Export is not supported for local-cache topology.");
                    }
                    if (!configLocal.Store.Equals("distributed-cache-persistence"))
                    {
                        throw new Exception("Specified cache is not peristence cache. This command is only valid for " +
                                            ToolsUtil.GetStoreDisplayName("distributed-cache-persistence", "").ToLower() + ".");
                    }
                    // Returned by ref along with the connection left in cacheServer.
                    persistenceSettings = configLocal.CacheSettings.DataPersistence;
                    break;
                }
            }

            if (cacheServer == null)
            {
                throw new Exception("NCache service could not be contacted on specified servers.");
            }

            // Empty when every listed server failed the write check. For example, 3 servers with 3
            // failures give "". Otherwise the result is the first server that passed.
            return servers.Count == exceptionCounter ? String.Empty : operationServerName;
        }
    }
}
