/*
 * Resumes data persistence for one persistence cache on every node where it is active.
 * ResumePersistence validates the cache name and works out the management port. It then probes the
 * listed servers until one reports the cache running, takes the active nodes from it and calls
 * ResumePersistence on each. BeginProcessing is the PowerShell entry point and turns any exception
 * into an error line.
 */
using System;
using System.Collections;
using System.Management.Automation;

using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.ToolsParametersBase;

using Alachisoft.NCache.Config.NewDom;
using Alachisoft.NCache.Common.Net;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Tools.Common;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    [Cmdlet(VerbsLifecycle.Resume, "NCacheDataPersistence")]
    public class ResumeNCacheDataPersistenceBase : ResumeNCacheDataPersistenceParameters , IConfiguration
    {
        private static IOutputConsole logProvider;
        private CacheServerConfig config;
        private NCacheRPCService NCache = new NCacheRPCService("");
        ICacheServer cacheServer;

        public void InitializeCommandLinePrameters(string[] args)
        {
            object obj = this;
            CommandLineArgumentParser.CommandLineParser(ref obj, args);
            logProvider = new CommandLineOutputConsole();
            OutputProvider.WriteLine("Done");
        }

        /// <summary>
        /// The logo is printed only after the cache name passes.
        /// </summary>
        public bool ValidateParameters()
        {
            if (string.IsNullOrEmpty(this.CacheName))
            {
                OutputProvider.WriteErrorLine("Error: Cache name not specified.");
                return false;
            }

            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);
            return true;
        }

        /// <summary>
        /// Finds the first reachable server where the cache is running and takes the active node
        /// list from it, then resumes persistence on each node. Per-node failures are reported,
        /// recorded in successfullyCompletedOnAllNodes and turned into one exception at the end.
        /// </summary>
        public void ResumePersistence()
        {           
            bool successfullyCompletedOnAllNodes = true;
            if (!ValidateParameters())
                return;
            OutputProvider.WriteLine("Resuming persistence on cache '" + this.CacheName + "'." + Environment.NewLine);
            // A Port of -1 means none was given; the default TCP or HTTP port is then chosen by
            // UseTcp.
            if (this.Port != -1)
                this.NCache.Port = this.Port;
            if (this.Port == -1)
                this.NCache.Port = this.NCache.UseTcp ? CacheConfigManager.NCacheTcpPort : CacheConfigManager.HttpPort;
            ArrayList list = null;
            // Without Servers, the only server probed is the default name of a new
            // NCacheRPCService. The connection opened here is replaced inside the loop.
            if (string.IsNullOrEmpty(this.Servers))
            {
                this.cacheServer = this.NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);
                list = new ArrayList();
                NCacheRPCService ncacheRpcService = new NCacheRPCService("");
                list.Add(ncacheRpcService.ServerName);
            }
            else
                list = ToolsUtil.GetServers(this.Servers);

            ArrayList activeNodes = new ArrayList();
            bool isRunning = false;
            foreach (object obj in list)
            {
                NCacheRPCService client = new NCacheRPCService(obj.ToString()) { Port = this.NCache.Port };
                try
                {
                    this.cacheServer = client.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);
                }
                catch (Exception)
                {
                    continue;
                }
                if (this.cacheServer == null)
                    continue;

                config = this.cacheServer.GetNewConfiguration(CacheName);

                // Unreachable servers are skipped above. A reachable server without this cache, or
                // with a cache that is not a persistence cache, ends the whole command with an
                // exception.
                if (config == null)
                    throw new Exception("Specified cache is not registered on the server " + client.ServerName);
                else if (!config.Store.Equals("distributed-cache-persistence"))
                    throw new Exception("Specified cache is not a persistence cache. This command is only valid for " + ToolsUtil.GetStoreDisplayName("distributed-cache-persistence", "").ToLower() + ".");

                if (this.cacheServer.IsRunning(this.CacheName))
                {
                    isRunning = true;
                    // A local cache has only the probed server as its node. The port 0 in the
                    // address is not used, because the node loop connects with NCache.Port.
                    if (config.CacheSettings.CacheTopology.Topology.Equals("local-cache", StringComparison.OrdinalIgnoreCase))
                    {
                        activeNodes.Add(new Address(client.ServerName, 0));
                        break;
                    }
                    // GetActiveNodes replaces the list rather than adding to it. Either way,
                    // probing stops at the first server where the cache runs.
                    activeNodes = this.cacheServer.GetActiveNodes(this.CacheName);
                    break;
                }
            }

            // If the cache was found running but no active nodes came back, no node is contacted
            // and successfullyCompletedOnAllNodes stays true.
            if (activeNodes != null && activeNodes.Count > 0)
            {
                foreach (Address node in activeNodes)
                {
                    NCacheRPCService client = new NCacheRPCService(node.IpAddress.ToString()) { Port = this.NCache.Port };
                    try
                    {
                        this.cacheServer = client.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);
                        this.cacheServer.ResumePersistence(this.CacheName);
                        OutputProvider.WriteLine("- " + node.IpAddress.ToString() + ": Successfully completed.");
                    }
                    catch (Exception ex)
                    {
                        // One failed node does not stop the others; after every node has been
                        // tried, the flag becomes a single exception.
                        successfullyCompletedOnAllNodes = false;
                        OutputProvider.WriteLine("- " + node.IpAddress.ToString() + ": ");
                        OutputProvider.WriteErrorLine(ex.Message ?? "");
                    }
                }
            }
            else if (!isRunning)
                throw new Exception("'" + this.CacheName + "' is not running on any server."
                    + "This command is only valid for runnning cache.");
            OutputProvider.WriteLine("");
            if (successfullyCompletedOnAllNodes)
                OutputProvider.WriteLine("Operation succesfully completed on all nodes." + Environment.NewLine);
            else
                throw new Exception("Operation could not be succesfully completed on all nodes.");
        }

        #region Overridden Functions for Powershell
        /// <summary>
        /// PowerShell entry point. It binds output to this cmdlet, runs the whole command, and
        /// writes any escaping exception as an error.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                OutputProvider = new PowerShellOutputConsole(this);
                TOOLNAME = "Resume-NCacheDataPersistence";
                this.ResumePersistence();
            }
            catch (Exception ex)
            {
                OutputProvider.WriteErrorLine(ex);
            }
        }
        #endregion
    }
}
