/*
 * Implements a PowerShell cmdlet that puts a client cache in front of an existing clustered cache.
 * CreateClientCache validates the parameters and connects to the server. It builds the client
 * cache configuration from a .ncconf or .xml file, or from defaults, and then applies the optional
 * settings. With UpdateServerConfig set, it registers the client cache on the cluster's client
 * nodes, updates each node's client configuration, marks those nodes registered in the server
 * configuration and pushes that configuration to every configured server; otherwise it registers
 * on the single named client node. One RPC service object is pointed at a different host through
 * ServerName before each call, and cacheServer is overwritten each time, so any use of cacheServer
 * must follow its own GetCacheServer call.
 */
using System;
using System.Management.Automation;
using System.Collections.Generic;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;

using Alachisoft.NCache.Common;
using Alachisoft.NCache.Common.Configuration;
using Alachisoft.NCache.Common.Enum;
using Alachisoft.NCache.Config.Dom;
using System.Text.RegularExpressions;
using Alachisoft.NCache.Tools.Common;
using Alachisoft.NCache.Automation.Util;
using CacheServerConfig = Alachisoft.NCache.Config.NewDom.CacheServerConfig;
using CacheServerConfigSetting = Alachisoft.NCache.Config.NewDom.CacheServerConfigSetting;
using CacheTopology = Alachisoft.NCache.Config.NewDom.CacheTopology;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    /// <summary>
    /// Exposed as New-ClientCache; all work runs from BeginProcessing, so it happens once per
    /// invocation and not once per pipeline record.
    /// </summary>
    [Cmdlet(VerbsCommon.New, "ClientCache")]
    public class CreateClientCacheBase : Automation.ToolsParametersBase.CreateClientCacheParameters, IConfiguration
    {
        /// <summary>
        /// Client cache configuration, either loaded from the file or built by
        /// CreateClientCacheConfig; InitializeOptionalParameters and RegisterClientCache read it
        /// without a null check, so it must be set before either runs.
        /// </summary>
        private CacheServerConfig clientCacheConfig;
        /// <summary>
        /// Server-side configuration of the clustered cache; fetched once to validate the cluster
        /// and again after node registration, so the copy that is changed and pushed is the latest
        /// one.
        /// </summary>
        private CacheServerConfig serverConfig;
        /// <summary>
        /// Client configuration read most recently from a client node by VerifyCacheExists or
        /// UpdateClientConfiguration.
        /// </summary>
        private Management.ClientConfiguration.Dom.ClientConfiguration clientConfig;
        /// <summary>
        /// One service object reused for every host; ServerName and Port are set before each
        /// GetCacheServer, and it is disposed in the finally block of CreateClientCache.
        /// </summary>
        private NCacheRPCService NCache = new NCacheRPCService("");
        private List<string> serverNodes = new List<string>();
        /// <summary>
        /// Handle to whichever host was contacted last; each method that needs a host reassigns it.
        /// </summary>
        private ICacheServer cacheServer;
        /// <summary>
        /// Client nodes that are both requested and listed in the cluster's deployment; nodes that
        /// fail registration are removed before the server configuration marks the rest as
        /// registered.
        /// </summary>
        IList<string> validClientNodes = new List<string>();

        #region-----Interface Method (IConfiguration)-----

        #region-----Initialize Command Line Parameters-----

        /// <summary>
        /// Fills this object's parameter properties from raw arguments; the object is passed by ref
        /// because the parser takes a ref object.
        /// </summary>
        public void InitializeCommandLinePrameters(string[] args)
        {
            object objectToAssignProperties = this;
            CommandLineArgumentParser.CommandLineParser(ref objectToAssignProperties, args);
        }

        /// <summary>
        /// Returns false after printing the first problem it finds; on success it also fills
        /// defaults for Size and DataFormat and prints the logo.
        /// </summary>
        public bool ValidateParameters()
        {
            if(string.IsNullOrEmpty(CacheName))
            {
                OutputProvider.WriteErrorLine("Error: Cache name not specified.");
                return false;
            }

            // Matches any character outside letters, digits, underscore and hyphen, so
            // "my_cache-1" passes and "my.cache" fails because of the dot.
            Regex regex = new Regex("[^A-Za-z0-9_-]");
            if(regex.IsMatch(CacheName))
            {
                OutputProvider.WriteErrorLine(string.Format("No special characters are allowed in the cache name {0}.", CacheName));
                return false;
            }

            // A server is required only when the server configuration is to be updated; the other
            // mode talks only to the client node.
            if(string.IsNullOrEmpty(Server) && UpdateServerConfig == true)
            {
                OutputProvider.WriteErrorLine("Error: Server not specified.");
                return false;
            }

            if(string.IsNullOrEmpty(ClientCacheName))
            {
                OutputProvider.WriteErrorLine("Error: Client cache name not specified.");
                return false;
            }

            if(regex.IsMatch(ClientCacheName))
            {
                OutputProvider.WriteErrorLine(string.Format("No special characters are allowed in the client cache name {0}.", ClientCacheName));
                return false;
            }

            // A size of -1 means it was not given. Without a config file it defaults to 1024. With
            // a file, the size is taken from the file later on, or defaults there.
            if(string.IsNullOrEmpty(Path))
            {
                if(Size == -1)
                    Size = 1024;
            }

            // With no format given, an in-process cache stores objects and an out-of-process one
            // stores serialized data.
            if (!DataFormat.HasValue)
            {
                if (InProc == true) DataFormat = ClientCacheFormat.Object;
                else DataFormat = ClientCacheFormat.Serialized;
            }

            Util.ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);
            return true;
        }

        #endregion

        #region-----Core Method-----

        /// <summary>
        /// Runs the whole command: errors are printed and the method returns instead of throwing;
        /// any exception is caught and printed, and the service object is disposed in every case.
        /// </summary>
        public void CreateClientCache()
        {
            try
            {
                CacheServerConfig[] configuration = null;

                if (ValidateParameters() == false)
                {
                    return;
                }

                // The comparison ignores case, so a client cache "Demo" is rejected for a cluster
                // cache "demo".
                if(CacheName.Equals(ClientCacheName, StringComparison.InvariantCultureIgnoreCase))
                {
                    OutputProvider.WriteErrorLine("Error: Client cache name: \"{0}\" should be different from cluster cache name.", ClientCacheName);
                    return;
                }

                

                // Credentials are encrypted only when neither UserId nor Password is the empty
                // string; otherwise null is passed to Authorize and RegisterCache.
                byte[] UID = null;
                byte[] Pwd = null;
                if (UserId != string.Empty && Password != string.Empty)
                {
                    UID = EncryptionUtil.Encrypt(UserId);
                    Pwd = EncryptionUtil.Encrypt(Password);
                }
                // A port of -1 means none was given; the default then depends on whether the
                // service uses TCP or HTTP.
                if (Port != -1)
                    NCache.Port = Port;

                if (Port == -1)
                    // Getting port
                    NCache.Port = NCache.UseTcp ? CacheConfigManager.NCacheTcpPort : CacheConfigManager.HttpPort;


                NCache.ServerName = Server;
                // Each connection in this class is opened with a 30-second timeout.
                cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30));
                // Authorization is checked only when the server reports security enabled; a
                // refusal throws, and the outer catch prints it.
                if (cacheServer.IsSecurityEnabled())
                {
                    if (cacheServer.Authorize(UID, Pwd) == false)
                    {
                        throw new Exception("SecurityException: You do not have permissions to perform this operation on: " + Server);
                    }
                }

                // The extension check uses plain Equals, so it is case-sensitive: "cache.ncconf"
                // passes, "cache.XML" fails, and a path with no extension is rejected.
                if (Path != null && Path != string.Empty)
                {
                    if (System.IO.Path.HasExtension(Path))
                    {
                        string fileExtension = System.IO.Path.GetExtension(Path);

                        if (!fileExtension.Equals(".ncconf") && !fileExtension.Equals(".xml"))
                        {
                            throw new Exception("Wrong file format. Only .ncconf and .xml are supported.");
                        }
                    }
                    else
                    {
                        throw new Exception("Wrong path specified for configuration file.");
                    }

                    // The cluster's configuration for CacheName is checked on a fresh connection
                    // to the same server before the file is read.
                    ToolsUtil.VerifyClusterConfigurations(NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30)).GetNewConfiguration(CacheName), CacheName, null);

                    ConfigurationBuilder cfgBuilder = new ConfigurationBuilder(Path);
                    cfgBuilder.RegisterRootConfigurationObject(typeof(CacheServerConfig));
                    cfgBuilder.ReadConfiguration();
                    if (cfgBuilder.Configuration != null)
                    {
                        configuration = new CacheServerConfig[cfgBuilder.Configuration.Length];
                        cfgBuilder.Configuration.CopyTo(configuration, 0);
                    }
                    else
                    {
                        throw new Exception("Configuration cannot be loaded.");
                    }
                    // Only the first cache configuration in the file is used; it is renamed to
                    // ClientCacheName and its store is forced to a distributed cache.
                    clientCacheConfig = configuration[0];
                    if (clientCacheConfig != null)
                    {
                        if (clientCacheConfig.CacheSettings != null)
                        {
                            clientCacheConfig.Name = ClientCacheName;
                            clientCacheConfig.Store = "distributed-cache"; // always a distributed cache
                        }
                    }

                    // A size given on the command line wins over the one in the file; with
                    // neither, the default of 1024 is used.
                    if(Size == -1)
                    {
                        // Example: with no size given and a storage size of 512 in the file, Size
                        // becomes 512; with no storage element it becomes 1024.
                        if(clientCacheConfig.CacheSettings.Storage != null)
                            Size = clientCacheConfig.CacheSettings.Storage.Size;
                        else
                            Size = 1024;
                    }
                }


                // Without a file, the default configuration is built here, so clientCacheConfig is
                // set before optional parameters are applied.
                if (clientCacheConfig == null)
                {
                    CreateClientCacheConfig();
                }

                // Runs in both modes and after either source of configuration, so size, eviction,
                // cleanup and format settings are always applied.
                this.InitializeOptionalParameters();
                if (UpdateServerConfig)
                {
                   
                    NCache.ServerName = Server;
                    cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30));
                    // A null configuration means CacheName is not defined on the given server.
                    serverConfig = cacheServer.GetNewConfiguration(CacheName);
               
                    if (serverConfig == null)
                    {
                        OutputProvider.WriteErrorLine("Error: Cache not found on the specified node.");
                        return;
                    }

                    if (serverConfig != null)
                    {

                        // Only a clustered cache can have a client cache attached; any other cache
                        // type stops the command.
                        if (serverConfig.CacheSettings.CacheType != "clustered-cache")
                        {
                            OutputProvider.WriteErrorLine("Error: Please specify a clustered cache.");
                            return;
                        }

                        if (serverConfig.CacheDeployment.ClientNodes == null || serverConfig.CacheDeployment.ClientNodes.NodesList.Count == 0)
                        {
                            OutputProvider.WriteErrorLine("Error: No client node found.");
                            return;
                        }
                        // If the cluster already has a client cache id, the new name must match it
                        // exactly, with case counted.
                        if (!String.IsNullOrEmpty(serverConfig.CacheDeployment.ClientNodes.ClientCacheId))
                        {
                            if (!ClientCacheName.Equals(serverConfig.CacheDeployment.ClientNodes.ClientCacheId))
                            {
                                OutputProvider.WriteErrorLine("Error: Client cache name mis-match.");
                                return;
                            }
                        }
                        // The client cache takes the server's serialization formatter so both
                        // sides use the same one.
                        if (!String.IsNullOrEmpty(serverConfig.CacheSettings.SerializationFormatter))
                        {
                            clientCacheConfig.CacheSettings.SerializationFormatter = serverConfig.CacheSettings.SerializationFormatter??"";
                        }
                        // Each run gives the client cache configuration a new ID.
                        clientCacheConfig.ConfigID = Guid.NewGuid().ToString();
                        if (serverConfig.CacheDeployment.ClientNodes.NodesList.Count > 0)
                        {
                            IList<string> clientNodes = new List<string>();
                            foreach (ClientNode node in serverConfig.CacheDeployment.ClientNodes.NodesList)
                            {
                                clientNodes.Add(node.Name);
                            }
                            // ClientNode is a comma-separated list, such as "n1,n2"; the split
                            // does not trim, so "n1, n2" yields " n2", which matches no registered
                            // node and only produces a warning.
                            string[] cNodes = this.GetClientNodes(ClientNode);
                            if (cNodes != null)
                            {
                                foreach (string cNode in cNodes)
                                {
                                    if (clientNodes.Contains(cNode))
                                    {
                                        validClientNodes.Add(cNode);
                                    }
                                    else
                                    {
                                        OutputProvider.WriteWarning(cNode + " is not registered in clustered cache.");
                                    }
                                }
                            }
                            else
                            {
                                // With no ClientNode given, every client node listed in the
                                // cluster is targeted.
                                validClientNodes = clientNodes;
                            }
                            if (validClientNodes.Count > 0)
                            {
                                IList<string> clientNodesToBeRemoved = new List<string>();
                                foreach (string node in validClientNodes)
                                {
                                    try
                                    {
                                        // A false result or an exception on one node only marks
                                        // that node for removal; the loop goes on to the remaining
                                        // nodes.
                                        if(this.RegisterClientCache(node))
                                        {
                                            UpdateClientConfiguration(node);                                          
                                        }
                                        else
                                        {
                                            clientNodesToBeRemoved.Add(node);
                                            OutputProvider.WriteWarning("Client cache is already registered on client node: "+node);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        clientNodesToBeRemoved.Add(node);
                                        OutputProvider.WriteWarning("Client cache could not be registered on client node: \"{0}\". Message: {1}", node, e.Message);
                                    }
                                }

                                // The command stops only if every node failed; for example, with 3
                                // valid nodes and 1 failure, the 2 remaining nodes continue.
                                if(validClientNodes.Count == clientNodesToBeRemoved.Count)
                                {
                                    OutputProvider.WriteErrorLine("Error: Unable to register client cache on all client nodes.");
                                    return;
                                }
                                else
                                {
                                    foreach (string node in clientNodesToBeRemoved)
                                    {
                                        validClientNodes.Remove(node);
                                    }

                                    NCache.ServerName = Server;
                                    cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30));
                                    // The server configuration is read again after registration so
                                    // the changes are made on a fresh copy.
                                    serverConfig = cacheServer.GetNewConfiguration(CacheName);
                                    if (serverConfig != null)
                                    {
                                        // The cluster records the client cache id, and only nodes
                                        // that registered successfully have their status set to
                                        // Registered.
                                        serverConfig.CacheDeployment.ClientNodes.ClientCacheId = ClientCacheName;

                                        foreach (ClientNode node in serverConfig.CacheDeployment.ClientNodes.Nodes)
                                        {
                                            if (validClientNodes.Contains(node.Name))
                                            {
                                                node.Status = ClientNodeStatus.Registered;
                                            }
                                        }
                                        // The deployment version is raised once per run before the
                                        // changed configuration is sent to the servers.
                                        serverConfig.CacheDeployment.DeploymentVersion++;
                                        if (serverConfig.CacheSettings.CacheType == "clustered-cache")
                                        {
                                            // The configuration is pushed to each configured
                                            // server in turn; a failure on one server is printed
                                            // and the loop continues, so the success message
                                            // appears even if some servers failed.
                                            foreach (Common.Net.Address serverAddress in serverConfig.CacheDeployment.Servers.GetAllConfiguredNodes())
                                            {
                                                try
                                                {
                                                    NCache.ServerName = serverAddress.IpAddress.ToString();
                                                    cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30));
                                                    cacheServer.RegisterCache(CacheName, serverConfig, string.Empty, true, UID, Pwd, true);
                                                }
                                                catch (Exception e)
                                                {
                                                    OutputProvider.WriteErrorLine("Failed to create client cache on '{0}'. ", NCache.ServerName);
                                                    OutputProvider.WriteErrorLine("Error Detail: '{0}'. ", e.Message);
                                                }
                                                finally
                                                {
                                                    // Each per-server connection is disposed whether or
                                                    // not registration succeeded.
                                                    if (cacheServer != null)
                                                        cacheServer.Dispose();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            OutputProvider.WriteErrorLine("Error: Please specify a clustered cache.");
                                            return;
                                        }

                                        OutputProvider.WriteLine("Client cache successfully created.");
                                    }
                                }
                            }
                            else
                            {
                                OutputProvider.WriteErrorLine("Error: Specified client node(s) are not registered in cluster cache.");
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Without a server update, only the single ClientNode is used, and it must
                    // already have CacheName in its client configuration.
                    if (VerifyCacheExists(ClientNode))
                    {
                        if (this.RegisterClientCache(ClientNode))
                        {
                            UpdateClientConfiguration(ClientNode);
                            OutputProvider.WriteLine("Client cache successfully created without updating servers.");
                        }
                        else
                        {
                            OutputProvider.WriteErrorLine("Error: Unable to register client cache on the specified client node.");
                        }
                    }
                    else
                    {
                        OutputProvider.WriteErrorLine("Error: Specified cache does not exist on specified client node.");
                    }
                }
                return;
            }
            catch (Exception e)
            {
                OutputProvider.WriteErrorLine("Error: " + e.Message);
                return;
            }
            finally
            {
                //unregister NCache rpc channel and TCP channel utilized by RPCService
                NCache.Dispose();
            }
        }

        /// <summary>
        /// Builds a minimal client-cache configuration with performance counters on; the null check
        /// keeps a configuration loaded from a file from being replaced.
        /// </summary>
        private void CreateClientCacheConfig()
        {
            if (clientCacheConfig==null)
            {
                clientCacheConfig = new CacheServerConfig();
                clientCacheConfig.CacheSettings = new CacheServerConfigSetting();
                clientCacheConfig.CacheSettings.CacheTopology = new CacheTopology();
                clientCacheConfig.CacheSettings.CacheTopology.CacheType = "client-cache";
                clientCacheConfig.CacheSettings.PerfCounters = new PerfCounters();
                clientCacheConfig.CacheSettings.PerfCounters.Enabled = true;
                clientCacheConfig.Name = ClientCacheName;
                clientCacheConfig.Store = "distributed-cache";
            }
        }

        /// <summary>
        /// Storage size is always overwritten with Size. Eviction and cleanup get defaults only
        /// when missing (LRU, ratio 5, normal priority, interval 15), and then explicitly given
        /// parameters override them. For example, a file eviction ratio survives when EvictionRatio
        /// is -1.
        /// </summary>
        private void InitializeOptionalParameters()
        {
            //Storage settings
            if (clientCacheConfig.CacheSettings.Storage == null)
            {
                clientCacheConfig.CacheSettings.Storage = new Storage();
                clientCacheConfig.CacheSettings.Storage.Type = "heap";
            }
            clientCacheConfig.CacheSettings.Storage.Size = Size;

            // Eviction settings
            if (clientCacheConfig.CacheSettings.EvictionPolicy == null)
            {
                clientCacheConfig.CacheSettings.EvictionPolicy = new EvictionPolicy();
                clientCacheConfig.CacheSettings.EvictionPolicy.Enabled = true;
                clientCacheConfig.CacheSettings.EvictionPolicy.Policy = "lru";
                clientCacheConfig.CacheSettings.EvictionPolicy.EvictionRatio = Convert.ToDecimal(5);
                clientCacheConfig.CacheSettings.EvictionPolicy.DefaultPriority = "normal";
            }

            // Cleanup settings
            if (clientCacheConfig.CacheSettings.Cleanup == null)
            {
                clientCacheConfig.CacheSettings.Cleanup = new Cleanup();
                clientCacheConfig.CacheSettings.Cleanup.Interval = 15;
            }

            //InProc attributes
            clientCacheConfig.CacheSettings.InProc = InProc;
            // A null DataFormat formats as an empty string and is skipped; the format is recorded
            // only for an in-process cache.
            if (!string.IsNullOrEmpty(string.Format("{0}", DataFormat)) && InProc == true)
                clientCacheConfig.CacheSettings.ClientCacheFormat = string.Format("{0}", DataFormat);

            // Only specified values are changed,
            // the rest keep current/default values
            if (EvictionPolicy != null && EvictionPolicy != string.Empty)
            {
                clientCacheConfig.CacheSettings.EvictionPolicy.Policy = EvictionPolicy;
                clientCacheConfig.CacheSettings.EvictionPolicy.Enabled = true;
            }
            if (EvictionRatio != -1)
                clientCacheConfig.CacheSettings.EvictionPolicy.EvictionRatio = EvictionRatio;
            if (CleanupInterval != -1)
                clientCacheConfig.CacheSettings.Cleanup.Interval = CleanupInterval;
            if (DefaultPriority != null && DefaultPriority != string.Empty)
                clientCacheConfig.CacheSettings.EvictionPolicy.DefaultPriority = DefaultPriority;

            if (clientCacheConfig.CacheSettings.ClientCacheSettings == null)
            {
                clientCacheConfig.CacheSettings.ClientCacheSettings = new ClientCacheSettings();
            }
            // Links the client cache to the clustered cache it fronts.
            clientCacheConfig.CacheSettings.ClientCacheSettings.ServerCache = CacheName;
        }

        /// <summary>
        /// On one client node, sets the client cache id and optimistic flag on CacheName's entry in
        /// that node's client configuration and writes the configuration back.
        /// </summary>
        private void UpdateClientConfiguration(string node)
        {
           
            NCache.ServerName = node;
            cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30));
            clientConfig = cacheServer.GetClientConfiguration(CacheName);
            Management.ClientConfiguration.Dom.CacheConfiguration cacheConfig = clientConfig.CacheConfigurationsMap[CacheName];

            cacheConfig.ClientCacheId = ClientCacheName;
            cacheConfig.ClientCacheIsOptimistic = Optimistic;

            // The entry is removed and added again under the same key before the whole
            // configuration is sent to the node.
            clientConfig.CacheConfigurationsMap.Remove(CacheName);
            clientConfig.CacheConfigurationsMap.Add(CacheName, cacheConfig);
            cacheServer.UpdateClientConfiguration(CacheName, clientConfig);
        }

        /// <summary>
        /// Returns true only if the node's client configuration has an entry for CacheName; it also
        /// leaves clientConfig and cacheServer pointing at that node.
        /// </summary>
        private bool VerifyCacheExists(string node)
        {
            NCache.ServerName = node;
            cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30));
            clientConfig = cacheServer.GetClientConfiguration(CacheName);

            if (clientConfig.CacheConfigurationsMap.ContainsKey(CacheName))
                return true;

            return false;
        }

        /// <summary>
        /// Registers clientCacheConfig under ClientCacheName on the node, using the same credential
        /// rule as CreateClientCache; callers treat a false result as already registered.
        /// </summary>
        private bool RegisterClientCache(string node)
        {
            byte[] UID = null;
            byte[] Pwd = null;
            if (UserId != string.Empty && Password != string.Empty)
            {
                UID = EncryptionUtil.Encrypt(UserId);
                Pwd = EncryptionUtil.Encrypt(Password);
            }
            
            NCache.ServerName = node;
            cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30));
            if (cacheServer.RegisterCache(ClientCacheName, clientCacheConfig, string.Empty, false, UID, Pwd, false) == false)
            {
                return false;
            }
            return true;
        }
        #endregion

        #endregion
        #region--------Base Class Overridden Methode---------
        /// <summary>
        /// Sets the output target and tool name before CreateClientCache, because validation prints
        /// the logo with TOOLNAME.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                OutputProvider = new ToolsOutput.PowerShellOutputConsole(this);
                TOOLNAME = "New-ClientCache";
                CreateClientCache();
            }
            catch (Exception exc)
            {
                OutputProvider.WriteErrorLine(exc);
            }
        }
        /// <summary>
        /// Left empty; the command does all its work in BeginProcessing.
        /// </summary>
        protected override void ProcessRecord()
        {
        }
        #endregion

        /// <summary>
        /// Returns null for a null or empty list, which the caller reads as all registered client
        /// nodes.
        /// </summary>
        protected string[] GetClientNodes(string clientNode)
        {
            if (string.IsNullOrEmpty(clientNode))
            {
                return null;
            }

            return clientNode.Split(',');
        }
    }    
}
