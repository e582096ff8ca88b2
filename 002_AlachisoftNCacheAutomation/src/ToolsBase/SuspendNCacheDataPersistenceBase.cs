/*
 * Implements Suspend-NCacheDataPersistence, which pauses persistence for a running persistence
 * cache on each node active for it. PausePersistence validates the cache name, picks the port, and
 * probes the listed servers, or the default one, until one reports the cache running. That server
 * supplies the node list: itself for a local cache, or the cache's active nodes otherwise. Each
 * node is then asked separately to pause persistence, and the run ends with an exception if any
 * node failed, which BeginProcessing writes out.
 */
using System;
using System.Collections;
using System.Management.Automation;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Common.Net;
using Alachisoft.NCache.Config.NewDom;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Tools.Common;
namespace Alachisoft.NCache.Automation.ToolsBase
{
    // Verbs for this commandlet is adapted from 
    // http://msdn.microsoft.com/en-us/library/ms714428(VS.85).aspx
    /// <summary>
    /// Command to Suspend Persistence on the cache.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Suspend, "NCacheDataPersistence")]
    public class SuspendNCacheDataPersistenceBase : SuspendNCacheDataPersistenceParameters, IConfiguration
    {
        private static IOutputConsole logProvider;

        NCacheRPCService NCache = new NCacheRPCService(string.Empty);
        private CacheServerConfig config;
        private ICacheServer cacheServer;

        /// <summary>
        /// Parses raw arguments into this object's properties and sets the static log provider to a
        /// command-line console.
        /// </summary>
        public void InitializeCommandLinePrameters(string[] args)
        {
            object obj = this;

            CommandLineArgumentParser.CommandLineParser(ref obj, args);

            logProvider = new CommandLineOutputConsole();
            OutputProvider.WriteLine("Done");
        }

        /// <summary>
        /// Returns false with a message when the cache name is missing; the logo is printed only
        /// once the name is present.
        /// </summary>
        public bool ValidateParameters()
        {
            if (string.IsNullOrEmpty(CacheName))
            {
                OutputProvider.WriteErrorLine("Error: Cache name not specified.");
                return false;
            }
            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);

            return true;
        }

        public void PausePersistence()
        {
            bool successfullyCompletedOnAllNodes = true;
            if (!ValidateParameters())
                return;
            OutputProvider.WriteLine("Suspending persistence on cache '" + CacheName + "'." + Environment.NewLine);

            // An explicit port is used as given, and -1 selects the default TCP or HTTP port. The
            // chosen port is copied to every per-server and per-node connection below.
            if (Port != -1)
            { NCache.Port = Port; }

            if (Port == -1)
                NCache.Port = NCache.UseTcp ? CacheConfigManager.NCacheTcpPort : CacheConfigManager.HttpPort;

            ArrayList serversList = null;
            // With no Servers listed, a connection to the default server is opened, and the server
            // name reported by a fresh empty-named RPC service becomes the only candidate.
            if (string.IsNullOrEmpty(Servers))
            {
                cacheServer = NCache.GetCacheServer(new TimeSpan(0,0,0,30), true);
                serversList = new ArrayList();
                NCacheRPCService ncacheRpcService = new NCacheRPCService(string.Empty);
                serversList.Add(ncacheRpcService.ServerName);
            }
            else
            {
                serversList = ToolsUtil.GetServers(Servers);
            }

            ArrayList nodes = new ArrayList();
            bool isRunning = false;

            // Servers are probed in order until one reports the cache running. Unreachable servers
            // are skipped silently, but a reachable server without the cache, or with a
            // non-persistence store, ends the whole command with an exception.
            foreach (object server in serversList)
            {
                NCacheRPCService newNCache = new NCacheRPCService(server.ToString()) { Port = NCache.Port };
                try
                {
                    cacheServer = newNCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);
                }
                catch (Exception e)
                {
                    continue;
                }
                if (cacheServer != null)
                {
                    config = cacheServer.GetNewConfiguration(CacheName);

                    if (config == null)
                        throw new Exception("Specified cache is not registered on the server " + newNCache.ServerName);
                    if (!config.Store.Equals("distributed-cache-persistence"))
                        throw new Exception("Specified cache is not a persistence cache. This command is only valid for " + ToolsUtil.GetStoreDisplayName("distributed-cache-persistence", "").ToLower() + ".");

                    if (cacheServer.IsRunning(CacheName))
                    {
                        isRunning = true;
                        // For a local cache the running server is the only node. Port 0 is used
                        // because only the node's address is read later.
                        if (config.CacheSettings.CacheTopology.Topology.Equals("local-cache", StringComparison.OrdinalIgnoreCase))
                        {
                            nodes.Add(new Address(newNCache.ServerName, 0));
                            break;
                        }

                        //In case of replicated Persistence
                        nodes = cacheServer.GetActiveNodes(CacheName);
                        break;
                    }
                }

            }

            // isRunning separates a cache that runs nowhere, which fails here, from one that was
            // found running.
            if (nodes != null && nodes.Count > 0)
            {
                foreach (Address node in nodes)
                {
                    // Each node is reached by its IP address on the chosen port. A failure is
                    // recorded and printed, and the remaining nodes are still tried.
                    NCacheRPCService nCache = new NCacheRPCService(node.IpAddress.ToString()) { Port = NCache.Port };
                    try
                    {
                        cacheServer = nCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);
                        cacheServer.PausePersistence(CacheName);
                        OutputProvider.WriteLine("- " + node.IpAddress.ToString() + ": Successfully completed.");
                    }
                    catch (Exception e)
                    {
                        successfullyCompletedOnAllNodes = false;
                        OutputProvider.WriteLine("- " + node.IpAddress.ToString() + ": ");
                        OutputProvider.WriteErrorLine(e.Message != null ? e.Message : "");
                    }

                }
            }
            else if (!isRunning)
                throw new Exception("'" + CacheName + "' is not running on any server.This command is only valid for runnning cache.");
            OutputProvider.WriteLine("");
            // A single failed node turns the overall result into an exception, but only after
            // every node has been attempted.
            if (successfullyCompletedOnAllNodes)
                OutputProvider.WriteLine("Operation succesfully completed on all nodes." + Environment.NewLine);
            else
                throw new Exception("Operation could not be succesfully completed on all nodes." + Environment.NewLine);
        }

        /// <summary>
        /// Suspends persistence on the given cache.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                OutputProvider = new PowerShellOutputConsole(this);
                TOOLNAME = "Suspend-NCacheDataPersistence";

                PausePersistence();
            }
            catch (Exception e)
            {
                OutputProvider.WriteErrorLine(e);
            }
        }
    }
}
