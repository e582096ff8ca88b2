using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alachisoft.NCache.Common.Enum;
using Alachisoft.NCache.Config.Dom;
using Alachisoft.NCache.Config.NewDom;
using Alachisoft.NCache.Management;
using Xunit;
using CacheServerConfig = Alachisoft.NCache.Config.NewDom.CacheServerConfig;

namespace Tests
{
    /// <summary>
    /// Jobs B14 to B18: New-ClientCache, Set-CacheConfiguration, Add-StartupLoader,
    /// Invoke-RefresherDataset and Add-TestData run in PowerShell against the sample state.
    /// </summary>
    public class CacheConfigurationCmdletTests
    {
        /// <summary>
        /// The two server nodes of the sample cluster; a configuration change must reach both of
        /// them, so tests check each one.
        /// </summary>
        private static readonly string[] Nodes = { "127.0.0.1", "127.0.0.2" };

        /// <summary>
        /// A real assembly of the build and a class in it.
        /// </summary>
        private static readonly string LoaderAssembly = typeof(Alachisoft.NCache.SocketServer.NLoaderHost).Assembly.Location;
        /// <summary>
        /// Full name of a real type in LoaderAssembly, used as a valid loader class; the running
        /// pcache keeps its own loader class, Loaders.ProductLoader.
        /// </summary>
        private const string LoaderClass = "Alachisoft.NCache.SocketServer.NLoaderHost";

        /// <summary>
        /// The server's state is loaded again on every call, so each read sees what the last cmdlet
        /// wrote.
        /// </summary>
        private static CacheServerConfig Config(string server, string cache)
        {
            return CacheServer.Load(server).Caches[cache].Config;
        }

        [Fact]
        public void NewClientCacheRegistersItOnTheClientNodeAndMarksTheNodeOnEveryServer()
        {
            using ModuleSession s = new ModuleSession();

            string text = s.Run("New-ClientCache -CacheName clusteredcache -Server 127.0.0.1 -ClientCacheName cc1");

            Assert.Contains("Client cache successfully created.", text);
            Assert.Empty(s.Errors);
            ServerState client = CacheServer.Load("127.0.0.3");
            // On the client side, the new cache has type client-cache and points at the clustered
            // cache it fronts.
            Assert.Equal("client-cache", client.Caches["cc1"].Config.CacheSettings.CacheType);
            Assert.Equal("clusteredcache", client.Caches["cc1"].Config.CacheSettings.ClientCacheSettings.ServerCache);
            // The client configuration maps the clustered cache to its client cache id, which is
            // how clients find cc1.
            Assert.Equal("cc1", client.ClientConfiguration.CacheConfigurationsMap["clusteredcache"].ClientCacheId);
            foreach (string node in Nodes)
            {
                ClientNodes clientNodes = Config(node, "clusteredcache").CacheDeployment.ClientNodes;
                Assert.Equal("cc1", clientNodes.ClientCacheId);
                Assert.Equal(ClientNodeStatus.Registered, clientNodes.Nodes.Single(n => n.Name == "127.0.0.3").Status);
            }
        }

        [Theory]
        [InlineData("<Storage><Type>heap</Type><Size>256</Size></Storage>", 256)]
        [InlineData("", 1024)]
        public void NewClientCacheReadsAConfigurationFileAndRefusesAWrongExtension(string storage, long size)
        {
            using ModuleSession s = new ModuleSession();
            // A minimal config with an optional Storage element; without it, the size comes out as
            // 1024, per the second case.
            string xml = "<configuration><CacheServerConfig><CacheSettings><CacheTopology><CacheType>client-cache</CacheType></CacheTopology>"
                + storage + "</CacheSettings></CacheServerConfig></configuration>";
            string file = Path.Combine(s.Home, "client.ncconf");
            File.WriteAllText(file, xml);
            // The same content under a .txt name shows that the refusal depends only on the
            // extension.
            File.WriteAllText(file + ".txt", xml);

            string wrong = s.Run("New-ClientCache -CacheName clusteredcache -Server 127.0.0.1 -ClientCacheName cc1 -Path '" + file + ".txt'");
            Assert.Contains("Wrong file format. Only .ncconf and .xml are supported.", wrong);
            // A refused file creates no cache on the client node.
            Assert.Empty(CacheServer.Load("127.0.0.3").Caches);

            string text = s.Run("New-ClientCache -CacheName clusteredcache -Server 127.0.0.1 -ClientCacheName cc1 -Path '" + file + "'");
            Assert.Contains("Client cache successfully created.", text);
            // The size is read from the file's Storage element, or is 1024 when the element is
            // absent.
            Assert.Equal(size, Config("127.0.0.3", "cc1").CacheSettings.Storage.Size);
        }

        [Fact]
        public void NewClientCacheWithoutUpdatingServersLeavesTheClusterAlone()
        {
            using ModuleSession s = new ModuleSession();

            // No -Server is given, and -UpdateServerConfig:$false needs the client node named
            // directly.
            string text = s.Run("New-ClientCache -CacheName clusteredcache -ClientCacheName cc1 -UpdateServerConfig:$false -ClientNode 127.0.0.3");

            Assert.Contains("Client cache successfully created without updating servers.", text);
            Assert.Equal("cc1", CacheServer.Load("127.0.0.3").ClientConfiguration.CacheConfigurationsMap["clusteredcache"].ClientCacheId);
            Assert.True(CacheServer.Load("127.0.0.3").Caches.ContainsKey("cc1"));
            // The server config stays untouched: there is no client cache id, and its single
            // client node is still Unregistered.
            ClientNodes clientNodes = Config("127.0.0.1", "clusteredcache").CacheDeployment.ClientNodes;
            Assert.Null(clientNodes.ClientCacheId);
            Assert.Equal(ClientNodeStatus.Unregistered, clientNodes.Nodes.Single().Status);
        }

        [Theory]
        [InlineData("-CacheName clusteredcache -ClientCacheName ClusteredCache", "should be different from cluster cache name")]
        [InlineData("-CacheName clusteredcache -ClientCacheName 'cc.1'", "No special characters are allowed in the client cache name cc.1.")]
        [InlineData("-CacheName localcache -ClientCacheName cc1", "Error: Please specify a clustered cache.")]
        [InlineData("-CacheName clusteredcache -ClientCacheName cc1 -ClientNode 127.0.0.9", "Error: Specified client node(s) are not registered in cluster cache.")]
        public void NewClientCacheRefusesMistakes(string arguments, string message)
        {
            using ModuleSession s = new ModuleSession();

            string text = s.Run("New-ClientCache -Server 127.0.0.1 " + arguments);

            // The first case shows the name comparison ignores case: "ClusteredCache" counts as
            // the same name as "clusteredcache".
            Assert.Contains(message, text);
            Assert.DoesNotContain("successfully", text);
            // Nothing is created on the client, and the cluster gets no client cache id.
            Assert.Empty(CacheServer.Load("127.0.0.3").Caches);
            Assert.Null(Config("127.0.0.1", "clusteredcache").CacheDeployment.ClientNodes.ClientCacheId);
        }

        [Fact]
        public void SetCacheConfigurationStoresAutoStartOnEveryNode()
        {
            using ModuleSession s = new ModuleSession();

            string text = s.Run("Set-CacheConfiguration -CacheName pcache -Name AutoStart -Value true -Server 127.0.0.1");

            // The value "true" is echoed back in upper case.
            Assert.Contains("Successfully Updated AutoStart to TRUE", text);
            // Naming one server updates the setting on every node of the cluster.
            Assert.All(Nodes, node => Assert.True(Config(node, "pcache").CacheSettings.AutoStartCacheOnServiceStartup));
        }

        [Fact]
        public void SetCacheConfigurationRefusesAValueThatIsNoBoolean()
        {
            using ModuleSession s = new ModuleSession();

            string text = s.Run("Set-CacheConfiguration -CacheName pcache -Name AutoStart -Value maybe -Server 127.0.0.1");

            Assert.Contains("Error: Incorrect value", text);
            Assert.DoesNotContain("Successfully", text);
            // AutoStart is false in the sample pcache and stays false after the refusal.
            Assert.All(Nodes, node => Assert.False(Config(node, "pcache").CacheSettings.AutoStartCacheOnServiceStartup));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AddStartupLoaderStoresTheLoaderOnEveryNodeAndDeploysUnlessTold(bool noDeploy)
        {
            using ModuleSession s = new ModuleSession();

            // Parameters are "name=value" pairs separated by "$"; the single quotes keep
            // PowerShell from expanding $b as a variable.
            string text = s.Run("Add-StartupLoader -CacheName pcache-stopped -AssemblyPath '" + LoaderAssembly + "' -Class " + LoaderClass
                + " -Parameters 'a=1$b=2' -Server 127.0.0.1" + (noDeploy ? " -NoDeploy" : ""));

            Assert.Contains("Startup Loader successfully configured.", text);
            Assert.Empty(s.Errors);
            foreach (string node in Nodes)
            {
                CacheLoader loader = Config(node, "pcache-stopped").CacheSettings.CacheLoader;
                Assert.True(loader.Enabled);
                // With no -RefreshInterval given, the stored interval is 900.
                Assert.Equal(900, loader.RefresherInterval);
                Assert.Equal(LoaderClass, loader.Provider.ClassName);
                // The provider stores the assembly's full name, not its file path.
                Assert.Equal(AssemblyName.GetAssemblyName(LoaderAssembly).FullName, loader.Provider.AssemblyName);
                // Sorted, so the check does not depend on the order in which parameters were
                // stored.
                Assert.Equal(new[] { "a=1", "b=2" }, loader.Parameters.Select(p => p.Name + "=" + p.ParamValue).OrderBy(p => p));
                // Without -NoDeploy, each node records the assembly file name as deployed; with
                // it, the list stays empty.
                Assert.Equal(noDeploy ? new string[0] : new[] { Path.GetFileName(LoaderAssembly) }, CacheServer.Load(node).Caches["pcache-stopped"].DeployedAssemblies);
            }
        }

        [Theory]
        [InlineData("pcache", LoaderClass, 900, "pcache is Running on 127.0.0.1")]
        [InlineData("pcache-stopped", "No.Such.Loader", 900, "The loader class 'No.Such.Loader' is not found in the assembly")]
        [InlineData("pcache-stopped", LoaderClass, 0, "Refresh Interval must be in the range of [1-3600].")]
        public void AddStartupLoaderRefusesARunningCacheAMissingClassAndABadRefreshInterval(string cache, string loaderClass, int interval, string message)
        {
            using ModuleSession s = new ModuleSession();

            // Three refusals: the cache is running, the class is not in the assembly, or an
            // interval of 0 falls outside 1 to 3600.
            s.Run("Add-StartupLoader -CacheName " + cache + " -AssemblyPath '" + LoaderAssembly + "' -Class " + loaderClass
                + " -RefreshInterval " + interval + " -Server 127.0.0.1");

            // These faults arrive on the error stream, so the test checks Errors rather than the
            // returned text alone.
            Assert.Contains(s.Errors, e => e.Contains(message));
            Assert.DoesNotContain(s.Output, o => o.Contains("successfully configured"));
            foreach (string node in Nodes)
            {
                ServerState state = CacheServer.Load(node);
                // On every node, pcache-stopped still has no loader, pcache keeps its original
                // loader, and no cache has any deployed assembly.
                Assert.Null(state.Caches["pcache-stopped"].Config.CacheSettings.CacheLoader);
                Assert.Equal("Loaders.ProductLoader", state.Caches["pcache"].Config.CacheSettings.CacheLoader.Provider.ClassName);
                Assert.All(state.Caches.Values, c => Assert.Empty(c.DeployedAssemblies));
            }
        }

        [Fact]
        public void InvokeRefresherDatasetRecordsTheRefreshAndPrintsTheReply()
        {
            using ModuleSession s = new ModuleSession();

            string text = s.Run("Invoke-RefresherDataset -CacheName pcache -Dataset products -Server 127.0.0.1");

            // When no mode is given, the refresh is queued as RefreshNow.
            Assert.Contains("Dataset 'products' of cache 'pcache' is queued for refresh (RefreshNow) on 127.0.0.1.", text);
            // Exactly one refresh is recorded on the named server, and it starts with the dataset
            // name and the mode.
            Assert.StartsWith("products RefreshNow", Assert.Single(CacheServer.Load("127.0.0.1").Caches["pcache"].DatasetRefreshes));
        }

        [Theory]
        [InlineData("pcache", "orders", "Dataset: orders is not configured against the specified cache pcache")]
        [InlineData("pcache-stopped", "products", "'pcache-stopped' is not running on [127.0.0.1].")]
        public void InvokeRefresherDatasetRefusesAnUnknownDatasetAndAStoppedCache(string cache, string dataset, string message)
        {
            using ModuleSession s = new ModuleSession();

            s.Run("Invoke-RefresherDataset -CacheName " + cache + " -Dataset " + dataset + " -Server 127.0.0.1");

            // Both refusals come through the error stream, and no cache records a refresh.
            Assert.Contains(s.Errors, e => e.Contains(message));
            Assert.All(CacheServer.Load("127.0.0.1").Caches.Values, c => Assert.Empty(c.DatasetRefreshes));
        }

        [Fact]
        public void AddTestDataAddsTheItemsAndPrintsBothCounts()
        {
            using ModuleSession s = new ModuleSession();

            string text = s.Run("Add-TestData -CacheName pcache -Server 127.0.0.1 -ItemCount 10 -DataSize 100");

            // The counts are printed padded after the colon; the sample pcache starts with no
            // items.
            Assert.Contains("Old cache count :      0", text);
            Assert.Contains("New cache count :      10", text);
            Assert.All(Nodes, node =>
            {
                Dictionary<string, StoredItem> items = CacheServer.Load(node).Caches["pcache"].Items;
                // Keys are "0" to "9" for ItemCount 10, and each node holds all of them; both
                // sides are sorted as strings before comparing.
                Assert.Equal(Enumerable.Range(0, 10).Select(i => i.ToString()).OrderBy(k => k), items.Keys.OrderBy(k => k));
                // Values are stored as base64, so the decoded length must equal DataSize.
                Assert.All(items.Values, item => Assert.Equal(100, item.Value.GetBytesFromBase64().Length));
            });
        }

        [Fact]
        public void AddTestDataWhereSecurityIsOnStoresOnlyForRightCredentials()
        {
            using ModuleSession s = new ModuleSession();
            // A script prefix that is repeated before each command and provides the $c and $bad
            // credential variables used below.
            string credentials = SecurityCmdletTests.Credentials;
            // Security has to be enabled first; otherwise the credentials passed to Add-TestData
            // would not be checked.
            s.Run(credentials + "Enable-NCacheSecurity -Server 127.0.0.1 -AdminCredentials $c");

            // Wrong credentials stop the run before any count is printed, and the error names the
            // cache.
            string text = s.Run(credentials + "Add-TestData -CacheName pcache -Server 127.0.0.1 -ItemCount 3 -DataSize 8 -Credentials $bad");
            Assert.DoesNotContain("New cache count", text);
            Assert.Contains(s.Errors, e => e.StartsWith("ERROR: \"pcache\" cache: "));
            // A refused run stores no items.
            Assert.Empty(CacheServer.Load("127.0.0.1").Caches["pcache"].Items);

            text = s.Run(credentials + "Add-TestData -CacheName pcache -Server 127.0.0.1 -ItemCount 3 -DataSize 8 -Credentials $c");
            Assert.Contains("New cache count :      3", text);
            // Only the right credentials add the 3 items.
            Assert.Equal(3, CacheServer.Load("127.0.0.1").Caches["pcache"].Items.Count);
        }

        [Theory]
        [InlineData("-Server 127.0.0.1 -AbsoluteExpiration 14", "Error: Absolute expiration cannot be less than 15.")]
        [InlineData("-Server cachehost", "Error: Invalid Server IP. cachehost")]
        public void AddTestDataRefusesAShortExpirationAndAServerThatIsNoIP(string arguments, string message)
        {
            using ModuleSession s = new ModuleSession();

            // An absolute expiration below 15 is refused, and so is a server given as a host name
            // rather than an IP.
            string text = s.Run("Add-TestData -CacheName pcache " + arguments);

            Assert.Contains(message, text);
            Assert.Empty(CacheServer.Load("127.0.0.1").Caches["pcache"].Items);
        }
    }
}
