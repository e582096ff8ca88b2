// Stand-in for a cache server's management service (ICacheServer) and the TLS registration of this
// machine. Each server is a file <address>.json in the state folder (StandInHome.Folder); a server
// without one cannot be contacted. Every call reads the file and every change writes it back:
// caches (configuration, running or not, items, persistence paused or not, dataset refreshes,
// deployed assemblies), the security map (whose Administrator lists are the node's
// administrators), TLS settings, the playground, the client configuration, the installation type
// and the finished export and import jobs. When a server's security is on, the calls that carry
// encrypted credentials check them against its administrators.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Common.DataPersistence;
using Alachisoft.NCache.Common.Net;
using Alachisoft.NCache.Config.NewDom;
using Alachisoft.NCache.Licensing;
using Alachisoft.NCache.Management.Util;
using Alachisoft.NCache.Runtime.Exceptions;
using Alachisoft.NCache.Stubs;
using ClientConfig = Alachisoft.NCache.Management.ClientConfiguration.Dom.ClientConfiguration;

namespace Alachisoft.NCache.Management
{
    /// <summary>
    /// A cache server's management calls.
    /// </summary>
    public interface ICacheServer : IDisposable
    {
        ServerLicenseInfo GetServerLicenseInfo();
        InstallationTypeProvider GetInstallationTypeProvider();
        string ActivateNCache(string key, string firstName, string lastName, string email, string company, string address, string state, string country, string phone, string zipCode, string city, string authCode, bool reactivate, bool offline, string environment, int clients, bool isExtension, string installMode);
        string RegisterNCacheEvaluation(string key, string email, string firstName, string lastName, string company, bool isEvaluationKey, string installationType, string installMode, string macAddress, bool updateMac);
        string DeactivateNCache(string key, bool offline);
        SecurityConfig GetSecurityMap();
        void UpdateSecurity(SecurityConfig securityConfig, byte[] userId, byte[] password, bool writeCredentialsToServiceConfig);
        bool IsSecurityEnabled();
        bool Authorize(byte[] userId, byte[] password);
        CacheServerConfig GetNewConfiguration(string cacheId);
        Config.Dom.CacheServerConfig GetCacheConfiguration(string cacheId);
        bool RegisterCache(string cacheId, CacheServerConfig config, string partitionId, bool overwrite, byte[] userId, byte[] password, bool forcedUpdate, object objLicense = null);
        bool IsRunning(string cacheId);
        string GetClusterIP();
        ArrayList GetActiveNodes(string cacheId);
        ClientConfig GetClientConfiguration(string cacheId);
        void UpdateClientConfiguration(string cacheId, ClientConfig configuration);
        string InvokeDataset(string dataset, object refreshPreference, string cacheId, byte[] userId, byte[] password);
        void CopyAssemblies(string cacheId, string assemblyFileName, byte[] buffer);
        void PausePersistence(string cacheId);
        void ResumePersistence(string cacheId);
        void ValidateWriteAccess(string userName, string password, string path);
        EXIMFormat ValidateReadAccess(string userName, string password, string path);
        void ExportPersistenceData(string userName, string password, string cacheId, CacheDataPersistence persistence, string path, string type, bool showAllTypes, bool includeMetadata);
        void ImportPersistenceData(EncryptionConfiguration encryption, string userName, string password, string cacheId, CacheDataPersistence persistence, string path, EXIMFormat format, CSVConfig csvConfig);
        ProgressBarResult GetMigrationJobPercentage(string jobId);
        void StopMigrationJob(string jobId);
        void ApplyTLSConfiguration(string certificateName, string thumbprint, bool enable, bool clientServer, bool mutualClientToServer, bool mutualServerToServer, bool serverToServer, bool bridge, byte[] userId, byte[] password, string pfxPath, string pfxPassword);
        void UnRegisterTLS(byte[] userId, byte[] password);
        void StartNCachePlaygroundProcess(byte[] userId, byte[] password);
        bool StopNCachePlaygroundProcess(byte[] userId, byte[] password);
    }

    /// <summary>
    /// A server's state file.
    /// </summary>
    public class ServerState
    {
        /// <summary>
        /// Cache Server, Remote Client or Developer.
        /// </summary>
        public string InstallationType { get; set; } = "Cache Server";

        public SecurityConfig Security { get; set; } = new SecurityConfig();

        public TlsSettings Tls { get; set; }

        public bool PlaygroundRunning { get; set; }

        public ClientConfig ClientConfiguration { get; set; }

        public Dictionary<string, CacheState> Caches { get; set; } = new Dictionary<string, CacheState>();

        /// <summary>
        /// Finished export and import jobs by the id their callers poll.
        /// </summary>
        public Dictionary<string, ProgressBarResult> MigrationJobs { get; set; } = new Dictionary<string, ProgressBarResult>();
    }

    /// <summary>
    /// One cache on one server.
    /// </summary>
    public class CacheState
    {
        public CacheServerConfig Config { get; set; } = new CacheServerConfig();

        public bool Running { get; set; }

        public bool PersistencePaused { get; set; }

        public Dictionary<string, StoredItem> Items { get; set; } = new Dictionary<string, StoredItem>();

        public List<string> DatasetRefreshes { get; set; } = new List<string>();

        public List<string> DeployedAssemblies { get; set; } = new List<string>();
    }

    /// <summary>
    /// A cached item: its type, its value as JSON and, when it has one, its absolute expiration.
    /// Export files hold the same.
    /// </summary>
    public class StoredItem
    {
        public string Type { get; set; }

        public JsonElement Value { get; set; }

        public DateTime? Expires { get; set; }
    }

    /// <summary>
    /// A server's TLS settings.
    /// </summary>
    public class TlsSettings
    {
        public string CertificateName { get; set; }

        public string CertificateThumbprint { get; set; }

        public bool Enabled { get; set; }

        public bool ClientServerCommunication { get; set; }

        public bool UseMutualTLSForClientToServer { get; set; }

        public bool UseMutualTLSForServerToServer { get; set; }

        public bool ServerToServerCommunication { get; set; }

        public bool BridgeCommunication { get; set; }

        public string PfxPath { get; set; }
    }

    /// <summary>
    /// An export file: the cache's items by key.
    /// </summary>
    public class ExportFile
    {
        public string Cache { get; set; }

        public Dictionary<string, StoredItem> Items { get; set; }
    }

    /// <summary>
    /// The management service of one server, working on its state file.
    /// </summary>
    public class CacheServer : ICacheServer
    {
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
            IgnoreReadOnlyProperties = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly string _server;

        private CacheServer(string server)
        {
            _server = server;
        }

        /// <summary>
        /// The server's address as its state file is named: the resolved IP, else the name.
        /// </summary>
        public static string Key(string server)
        {
            return new Address(server, 0).IpAddress?.ToString() ?? server;
        }

        public static string StateFile(string server)
        {
            return Path.Combine(StandInHome.Folder, Key(server) + ".json");
        }

        /// <summary>
        /// Throws a ManagementException, with the reason inside, when the server has no state file.
        /// </summary>
        internal static CacheServer Connect(string server)
        {
            string key = Key(server);
            if (!File.Exists(StateFile(key)))
            {
                throw new ManagementException("The cache server '" + server + "' could not be contacted.", new SocketException((int)SocketError.ConnectionRefused));
            }
            return new CacheServer(key);
        }

        /// <summary>
        /// Reads a server's state (an empty one when it has none); expired items are left out.
        /// </summary>
        public static ServerState Load(string server)
        {
            string file = StateFile(server);
            ServerState state = File.Exists(file) ? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(file), Json) : new ServerState();
            state.Caches = new Dictionary<string, CacheState>(state.Caches ?? new Dictionary<string, CacheState>(), StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, CacheState> cache in state.Caches)
            {
                cache.Value.Config.Name ??= cache.Key;
                foreach (string key in cache.Value.Items.Where(i => i.Value.Expires < DateTime.Now).Select(i => i.Key).ToList())
                {
                    cache.Value.Items.Remove(key);
                }
            }
            return state;
        }

        public static void Save(string server, ServerState state)
        {
            File.WriteAllText(StateFile(server), JsonSerializer.Serialize(state, Json));
        }

        /// <summary>
        /// Reads the state, changes it and writes it back.
        /// </summary>
        internal static void Change(string server, Action<ServerState> change)
        {
            ServerState state = Load(server);
            change(state);
            Save(server, state);
        }

        private T Read<T>(Func<ServerState, T> read)
        {
            return read(Load(_server));
        }

        private void Change(Action<ServerState> change)
        {
            Change(_server, change);
        }

        /// <summary>
        /// The registered cache, else a ManagementException.
        /// </summary>
        private static CacheState Cache(ServerState state, string cacheId)
        {
            if (cacheId == null || !state.Caches.TryGetValue(cacheId, out CacheState cache))
            {
                throw new ManagementException("Cache '" + cacheId + "' is not registered on this server.");
            }
            return cache;
        }

        private static CacheState Running(ServerState state, string cacheId)
        {
            CacheState cache = Cache(state, cacheId);
            if (!cache.Running)
            {
                throw new ManagementException("Cache '" + cacheId + "' is not running on this server.");
            }
            return cache;
        }

        /// <summary>
        /// When security is on, the decrypted credentials must be those of an administrator.
        /// </summary>
        private static void Authenticate(ServerState state, byte[] userId, byte[] password)
        {
            if (state.Security == null || !state.Security.Enabled)
            {
                return;
            }
            try
            {
                UserVerfication.VerifyUserInConfig(state.Security, EncryptionUtil.Decrypt(userId), EncryptionUtil.Decrypt(password), null, 0, null, 0);
            }
            catch (Exception e) when (!(e is SecurityException))
            {
                throw new SecurityException("The credentials could not be verified: " + e.Message, e);
            }
        }

        /// <summary>
        /// The servers that hold a cache's items: every configured node of a clustered cache that
        /// has a state file, else this server.
        /// </summary>
        private IEnumerable<string> ItemServers(CacheServerConfig config)
        {
            if (config.CacheDeployment == null || config.CacheSettings.CacheType == "local-cache")
            {
                return new[] { _server };
            }
            return config.CacheDeployment.Servers.GetAllConfiguredNodes().Select(a => Key(a.IpAddress?.ToString() ?? a.Host)).Where(s => File.Exists(StateFile(s)));
        }

        /// <summary>
        /// Adds or replaces items of a cache on every server that holds its items.
        /// </summary>
        internal void StoreItems(string cacheId, IDictionary<string, StoredItem> items)
        {
            foreach (string server in ItemServers(Read(s => Cache(s, cacheId).Config)))
            {
                Change(server, s =>
                {
                    if (s.Caches.TryGetValue(cacheId, out CacheState cache))
                    {
                        foreach (KeyValuePair<string, StoredItem> item in items)
                        {
                            cache.Items[item.Key] = item.Value;
                        }
                    }
                });
            }
        }

        internal Dictionary<string, StoredItem> GetItems(string cacheId)
        {
            return Read(s => Cache(s, cacheId).Items);
        }

        #region Licence

        public ServerLicenseInfo GetServerLicenseInfo()
        {
            return Read(s => new ServerLicenseInfo { InstallationType = s.InstallationType });
        }

        public InstallationTypeProvider GetInstallationTypeProvider()
        {
            return Read(s => new InstallationTypeProvider(s.InstallationType));
        }

        public string ActivateNCache(string key, string firstName, string lastName, string email, string company, string address, string state, string country, string phone, string zipCode, string city, string authCode, bool reactivate, bool offline, string environment, int clients, bool isExtension, string installMode)
        {
            return LicensingHelper.ActivateNCache(key, firstName, lastName, email, company, address, state, country, phone, zipCode, city, authCode, reactivate, offline, environment, clients, isExtension, installMode);
        }

        public string RegisterNCacheEvaluation(string key, string email, string firstName, string lastName, string company, bool isEvaluationKey, string installationType, string installMode, string macAddress, bool updateMac)
        {
            return LicensingHelper.RegisterNCacheEvaluation(key, email, firstName, lastName, company, isEvaluationKey, installationType, installMode, macAddress, updateMac);
        }

        public string DeactivateNCache(string key, bool offline)
        {
            return LicensingHelper.DeactivateNCache(key, offline);
        }

        #endregion

        #region Security

        public SecurityConfig GetSecurityMap()
        {
            return Read(s => s.Security ?? new SecurityConfig());
        }

        public void UpdateSecurity(SecurityConfig securityConfig, byte[] userId, byte[] password, bool writeCredentialsToServiceConfig)
        {
            Change(s =>
            {
                Authenticate(s, userId, password);
                s.Security = securityConfig;
            });
        }

        public bool IsSecurityEnabled()
        {
            return Read(s => s.Security != null && s.Security.Enabled);
        }

        public bool Authorize(byte[] userId, byte[] password)
        {
            try
            {
                Read(s => { Authenticate(s, userId, password); return true; });
                return true;
            }
            catch (SecurityException)
            {
                return false;
            }
        }

        #endregion

        #region Caches

        public CacheServerConfig GetNewConfiguration(string cacheId)
        {
            return Read(s => cacheId != null && s.Caches.TryGetValue(cacheId, out CacheState c) ? c.Config : null);
        }

        public Config.Dom.CacheServerConfig GetCacheConfiguration(string cacheId)
        {
            CacheServerConfig config = GetNewConfiguration(cacheId);
            return config == null ? null : new Config.Dom.CacheServerConfig { Security = config.CacheSettings.Security ?? new Config.Dom.Security { Users = new User[0], Groups = new Group[0] } };
        }

        /// <summary>
        /// False when the cache is registered already and neither overwrite nor forcedUpdate is set.
        /// </summary>
        public bool RegisterCache(string cacheId, CacheServerConfig config, string partitionId, bool overwrite, byte[] userId, byte[] password, bool forcedUpdate, object objLicense = null)
        {
            bool registered = false;
            Change(s =>
            {
                Authenticate(s, userId, password);
                if (s.Caches.TryGetValue(cacheId, out CacheState cache) && !overwrite && !forcedUpdate)
                {
                    return;
                }
                config.Name = cacheId;
                cache ??= s.Caches[cacheId] = new CacheState();
                cache.Config = config;
                registered = true;
            });
            return registered;
        }

        public bool IsRunning(string cacheId)
        {
            return Read(s => cacheId != null && s.Caches.TryGetValue(cacheId, out CacheState c) && c.Running);
        }

        public string GetClusterIP()
        {
            return _server;
        }

        /// <summary>
        /// The configured nodes on which the cache runs (this server for a local cache).
        /// </summary>
        public ArrayList GetActiveNodes(string cacheId)
        {
            CacheServerConfig config = Read(s => Cache(s, cacheId).Config);
            return new ArrayList(ItemServers(config).Where(server => Load(server).Caches.TryGetValue(cacheId, out CacheState c) && c.Running).Select(server => new Address(server, 0)).ToList());
        }

        public ClientConfig GetClientConfiguration(string cacheId)
        {
            return Read(s => s.ClientConfiguration ?? new ClientConfig());
        }

        public void UpdateClientConfiguration(string cacheId, ClientConfig configuration)
        {
            Change(s => s.ClientConfiguration = configuration);
        }

        /// <summary>
        /// Records a refresh of one of the running cache's loader datasets and answers with what
        /// was done.
        /// </summary>
        public string InvokeDataset(string dataset, object refreshPreference, string cacheId, byte[] userId, byte[] password)
        {
            Change(s =>
            {
                Authenticate(s, userId, password);
                CacheState cache = Running(s, cacheId);
                Config.Dom.CacheLoader loader = cache.Config.CacheSettings.CacheLoader;
                if (loader == null || !loader.Enabled)
                {
                    throw new ManagementException("Cache '" + cacheId + "' has no enabled loader.");
                }
                if (loader.Tags?.DistributionHints == null || !loader.Tags.DistributionHints.Any(t => string.Equals(t.Name, dataset, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new ManagementException("Dataset '" + dataset + "' is not configured for cache '" + cacheId + "'.");
                }
                cache.DatasetRefreshes.Add(dataset + " " + refreshPreference + " " + DateTime.Now.ToString("s"));
            });
            return "Dataset '" + dataset + "' of cache '" + cacheId + "' is queued for refresh (" + refreshPreference + ") on " + _server + ".";
        }

        /// <summary>
        /// The buffer is ignored in this stub: only the file name is added to the cache's list of
        /// deployed assemblies, and a name already there, in any letter case, is not added twice.
        /// The management service this imitates writes the assembly bytes to the cache's deployment
        /// folder on the server.
        /// </summary>
        public void CopyAssemblies(string cacheId, string assemblyFileName, byte[] buffer)
        {
            Change(s =>
            {
                CacheState cache = Cache(s, cacheId);
                if (!cache.DeployedAssemblies.Contains(assemblyFileName, StringComparer.OrdinalIgnoreCase))
                {
                    cache.DeployedAssemblies.Add(assemblyFileName);
                }
            });
        }

        #endregion

        #region Persistence

        public void PausePersistence(string cacheId)
        {
            Change(s => Running(s, cacheId).PersistencePaused = true);
        }

        public void ResumePersistence(string cacheId)
        {
            Change(s => Running(s, cacheId).PersistencePaused = false);
        }

        /// <summary>
        /// The folder of path must exist; no path (a listing of types) writes nothing.
        /// </summary>
        public void ValidateWriteAccess(string userName, string password, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException("The folder '" + folder + "' does not exist.");
            }
        }

        public EXIMFormat ValidateReadAccess(string userName, string password, string path)
        {
            ReadExport(path);
            return EXIMFormat.JSON;
        }

        private static ExportFile ReadExport(string path)
        {
            ExportFile file;
            try
            {
                file = JsonSerializer.Deserialize<ExportFile>(File.ReadAllText(path), Json);
            }
            catch (JsonException)
            {
                file = null;
            }
            if (file?.Items == null)
            {
                throw new InvalidDataException("'" + path + "' is not an export file.");
            }
            return file;
        }

        /// <summary>
        /// Writes the cache's items (of the given type only, when one is given; with their
        /// expirations when includeMetadata is set) to path, or, with showAllTypes, lists their
        /// types in the job's result.
        /// </summary>
        public void ExportPersistenceData(string userName, string password, string cacheId, CacheDataPersistence persistence, string path, string type, bool showAllTypes, bool includeMetadata)
        {
            Change(s =>
            {
                Dictionary<string, StoredItem> items = Cache(s, cacheId).Items;
                ProgressBarResult result = new ProgressBarResult { Percentage = 100 };
                if (showAllTypes)
                {
                    result.AllUserDataTypes = items.Values.Select(i => i.Type).Distinct().OrderBy(t => t).ToList();
                }
                else
                {
                    ExportFile file = new ExportFile { Cache = cacheId, Items = new Dictionary<string, StoredItem>() };
                    foreach (KeyValuePair<string, StoredItem> item in items.Where(i => string.IsNullOrEmpty(type) || i.Value.Type == type))
                    {
                        file.Items[item.Key] = new StoredItem { Type = item.Value.Type, Value = item.Value.Value, Expires = includeMetadata ? item.Value.Expires : null };
                    }
                    File.WriteAllText(path, JsonSerializer.Serialize(file, Json));
                }
                s.MigrationJobs[cacheId + "-ExportPersistenceData"] = result;
            });
        }

        /// <summary>
        /// Reads an export file into the stopped cache, on every server that holds its items.
        /// </summary>
        public void ImportPersistenceData(EncryptionConfiguration encryption, string userName, string password, string cacheId, CacheDataPersistence persistence, string path, EXIMFormat format, CSVConfig csvConfig)
        {
            ExportFile file = ReadExport(path);
            if (IsRunning(cacheId))
            {
                throw new ManagementException("Cache '" + cacheId + "' is running; stop it first.");
            }
            StoreItems(cacheId, file.Items);
            Change(s => s.MigrationJobs[cacheId] = new ProgressBarResult { Percentage = 100 });
        }

        public ProgressBarResult GetMigrationJobPercentage(string jobId)
        {
            return Read(s => s.MigrationJobs.TryGetValue(jobId, out ProgressBarResult r) ? r : throw new ManagementException("There is no job '" + jobId + "'."));
        }

        public void StopMigrationJob(string jobId)
        {
            Change(s => s.MigrationJobs.Remove(jobId));
        }

        #endregion

        #region TLS and playground

        public void ApplyTLSConfiguration(string certificateName, string thumbprint, bool enable, bool clientServer, bool mutualClientToServer, bool mutualServerToServer, bool serverToServer, bool bridge, byte[] userId, byte[] password, string pfxPath, string pfxPassword)
        {
            Change(s =>
            {
                Authenticate(s, userId, password);
                s.Tls = TLSRegistrationHelper.Settings(certificateName, thumbprint, enable, clientServer, mutualClientToServer, mutualServerToServer, serverToServer, bridge, pfxPath);
            });
        }

        public void UnRegisterTLS(byte[] userId, byte[] password)
        {
            Change(s =>
            {
                Authenticate(s, userId, password);
                s.Tls = null;
            });
        }

        /// <summary>
        /// In this stub, starting and stopping the playground only set or clear a flag in the state
        /// file, once the credentials pass, and no process is started or stopped. The service this
        /// imitates launches a separate playground process.
        /// </summary>
        public void StartNCachePlaygroundProcess(byte[] userId, byte[] password)
        {
            Change(s =>
            {
                Authenticate(s, userId, password);
                s.PlaygroundRunning = true;
            });
        }

        /// <summary>
        /// False when the playground was not running.
        /// </summary>
        public bool StopNCachePlaygroundProcess(byte[] userId, byte[] password)
        {
            bool wasRunning = false;
            Change(s =>
            {
                Authenticate(s, userId, password);
                wasRunning = s.PlaygroundRunning;
                s.PlaygroundRunning = false;
            });
            return wasRunning;
        }

        #endregion

        public void Dispose()
        {
        }
    }
}

namespace Alachisoft.NCache.Management.Util
{
    /// <summary>
    /// The TLS settings of this machine, kept in its server state (127.0.0.1).
    /// </summary>
    public static class TLSRegistrationHelper
    {
        public static void ConfigureTLS(string certificateName, string thumbprint, bool enable, bool clientServer, bool mutualClientToServer, bool mutualServerToServer, bool serverToServer, bool bridge, string pfxPath, string pfxPassword)
        {
            CacheServer.Change(string.Empty, s => s.Tls = Settings(certificateName, thumbprint, enable, clientServer, mutualClientToServer, mutualServerToServer, serverToServer, bridge, pfxPath));
        }

        public static void UnRegisterTLS()
        {
            CacheServer.Change(string.Empty, s => s.Tls = null);
        }

        internal static TlsSettings Settings(string certificateName, string thumbprint, bool enable, bool clientServer, bool mutualClientToServer, bool mutualServerToServer, bool serverToServer, bool bridge, string pfxPath)
        {
            return new TlsSettings
            {
                CertificateName = certificateName,
                CertificateThumbprint = thumbprint,
                Enabled = enable,
                ClientServerCommunication = clientServer,
                UseMutualTLSForClientToServer = mutualClientToServer,
                UseMutualTLSForServerToServer = mutualServerToServer,
                ServerToServerCommunication = serverToServer,
                BridgeCommunication = bridge,
                PfxPath = pfxPath
            };
        }
    }
}
