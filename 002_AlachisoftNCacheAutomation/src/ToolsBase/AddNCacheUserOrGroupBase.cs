/*
 * Adds a directory user or group either to a node's administrator list or to the security lists of
 * named caches, and can then switch security on. BeginProcessing sets up output and runs
 * ConfigureNodeSecurity. That method checks the parameters, connects to each listed server and
 * reads the admin credentials, then runs AddUserTask. AddUserTask reads the node's security map
 * and checks the identity against the domain controllers. It then either edits the node
 * administrator list or rewrites each cache configuration and registers it on every configured
 * node. The NCache and cacheServer fields are repointed as the loops move between nodes, so each
 * call reaches whichever node was set last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Alachisoft.NCache.Tools.Common;

using Alachisoft.NCache.Common;

using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Config.NewDom;
using Alachisoft.NCache.Automation.ToolsParametersBase;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    /// <summary>
    /// Tool to add User or group in NCache security configurations.
    /// </summary>
    [Cmdlet("Add", "NCacheUserOrGroup")]
    public class AddNCacheUserOrGroupBase : AddNCacheUserOrGroupParameter, IConfiguration
    {
        /// <summary>
        /// RPC client whose ServerName and Port are reassigned per node, so GetCacheServer and
        /// later calls reach the node set most recently.
        /// </summary>
        private NCacheRPCService NCache = new NCacheRPCService("");
        /// <summary>
        /// Proxy for the node currently targeted; UpdateSecurityConfig, UpdateSecurity and
        /// RegisterCache all go through whichever proxy was stored last.
        /// </summary>
        private ICacheServer cacheServer;
        /// <summary>
        /// Filled by ValidateParameters from the comma-separated Server value with each entry
        /// trimmed, e.g. "a, b" gives "a" and "b".
        /// </summary>
        private string[] servers;
        /// <summary>
        /// Filled only for cache-level access; the split does not trim, so "c1, c2" yields " c2"
        /// with its leading space.
        /// </summary>
        private string[] caches;
        /// <summary>
        /// Cleared at the start of each AddUserTask run and of each AddUser or AddGroup call, so
        /// entries from an earlier server or cache do not carry over into the next one.
        /// </summary>
        private List<User> _newUsers = new List<User>();
        private List<Group> _newGroups = new List<Group>();
        /// <summary>
        /// Guards the reading and replacing of the administrator user and group arrays in
        /// AddUsersToNodeSecurity.
        /// </summary>
        private object _syncSecurityMap = new object();
        /// <summary>
        /// Set by VerifyAdminCredentials and sent encrypted with every security update and cache
        /// registration.
        /// </summary>
        private string _adminName = string.Empty;
        private string _adminPassword = string.Empty;
        /// <summary>
        /// Validate user inputs
        /// </summary>
        public bool ValidateParameters()
        {
            // Checks run in order, and the first failure reports and returns false, so
            // ConfigureNodeSecurity stops before any server is contacted.
            if (string.IsNullOrEmpty(DomainController))
            {
                OutputProvider.WriteErrorLine("Error: Domain controller not specified.");
                return false;
            }
            // Only an exactly empty string is rejected at this point.
            if (Server == string.Empty)
            {
                OutputProvider.WriteErrorLine("Error: Server not specified.");
                return false;
            }
            servers = Server.Split(',', StringSplitOptions.TrimEntries);
            if (AccessLevel == null)
            {
                OutputProvider.WriteErrorLine("Error: Access Level not specified.");
                return false;
            }
            else if (AccessLevel == AccessLevelSecurity.Cache)
            {
                if (string.IsNullOrEmpty(CacheName))
                {
                    OutputProvider.WriteErrorLine("Error: Cache Name not specified.");
                    return false;
                }
                // For Admin access, caches stays unset and is never read, since only the
                // cache-level branch loops over it.
                caches = CacheName.Split(',');
            }
            if (string.IsNullOrEmpty(UserOrGroupDN))
            {
                OutputProvider.WriteErrorLine("Error: user-or-group-dn not specified.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the user name and plain password out of the PowerShell credential into fields; it
        /// returns false when the credential is absent or either part is empty.
        /// </summary>
        private bool VerifyAdminCredentials()
        {
            if (AdminCredentials == null)
            {
                OutputProvider.WriteErrorLine("Error: Admin credentials not specified.");
                return false;
            }

            _adminName = AdminCredentials.UserName;
            _adminPassword = AdminCredentials.GetNetworkCredential().Password;

            if (string.IsNullOrEmpty(_adminName))
            {
                OutputProvider.WriteErrorLine("Error: Admin name not specified.");
                return false;
            }
            if (string.IsNullOrEmpty(_adminPassword))
            {
                OutputProvider.WriteErrorLine("Error: Admin password not specified.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the controller settings from the parameters into the map before it is saved. A
        /// blank primary leaves the stored primary as it was, while a blank secondary clears the
        /// stored secondary.
        /// </summary>
        void UpdateLdap(SecurityConfig securityConfig)
        {
            if (!string.IsNullOrEmpty(DomainController))
            {
                securityConfig.DomainController = new Common.DomainController()
                {
                    DomainControllerName = DomainController,
                    Port = DomainControllerPort
                };
            }
            if (!string.IsNullOrEmpty(SecondaryDomainController))
            {
                securityConfig.SecondaryDomainController = new Common.DomainController()
                {
                    DomainControllerName = SecondaryDomainController,
                    Port = SecondaryDomainControllerPort
                };
            }
            else
            {
                securityConfig.SecondaryDomainController = null;
            }
        }

        /// <summary>
        /// Command to add user or group
        /// </summary>
        private void AddUserTask(bool invalidLocalAdmin)
        {
            _newUsers.Clear();
            _newGroups.Clear();

            // When IsAdmin did not confirm the admin, the credentials must first pass the
            // node-administrator check on the current server.
            if (invalidLocalAdmin && !UserVerfication.VerifyNodeAministrator(NCache.ServerName, _adminName, _adminPassword))
            {
                OutputProvider.WriteErrorLine("Error: You do not have sufficient permissions to perform this operation.");
                return;
            }

            if (string.IsNullOrWhiteSpace(UserOrGroupName))
            {
                OutputProvider.WriteErrorLine("Error: User or group name not specified.");
                return;
            }

            if (string.IsNullOrWhiteSpace(UserOrGroupDN))
            {
                OutputProvider.WriteErrorLine("Error: UserOrGroupDN is not specified.");
                return;
            }

            try
            {
                SecurityConfig securityConfig = cacheServer.GetSecurityMap();

                //Security.ncconf not found
                if (securityConfig == null)
                {
                    // Like every failure in this block, this reaches the catch below and is
                    // printed as "Error: " plus the message, so the server loop continues.
                    throw new Exception("Security.ncconf not found.");
                }

                if (invalidLocalAdmin)
                {
                    // This extra check applies only in the unconfirmed-admin case, and a failure
                    // surfaces as an exception.
                    UserVerfication.VerifyUserInConfig(securityConfig, _adminName, _adminPassword, DomainController, DomainControllerPort, SecondaryDomainController, SecondaryDomainControllerPort);
                }

                var adminDN = ToolsUtil.GetAdminDnFromSecurityConfig(securityConfig, _adminName);

                bool isGroup = false;
                // Besides naming the controller that confirmed the identity, VerifyUser sets
                // isGroup, which later decides whether the users list or the groups list is
                // extended.
                var userResult = UserVerfication.VerifyUser(NCache.ServerName, _adminName, _adminPassword, adminDN, UserOrGroupDN, UserOrGroupName, DomainController, DomainControllerPort, out isGroup, SecondaryDomainController, SecondaryDomainControllerPort);
                switch (userResult)
                {
                    case DomainControllerType.Primary: OutputProvider.WriteLine("Successfully verified using primary controller"); break;
                    case DomainControllerType.Secondary: OutputProvider.WriteLine("Successfully verified using secondary controller"); break;
                    // Any identity that neither controller confirms ends the task for this server
                    // before anything is written.
                    case DomainControllerType.None:
                        OutputProvider.WriteErrorLine("Error: User or Group credentials are not valid. ");
                        return;
                }

                // The controller settings go into the map before either branch saves it.
                UpdateLdap(securityConfig);

                if (AccessLevel == AccessLevelSecurity.Admin)
                {
                    // AddUsersToNodeSecurity already saves the map. UpdateSecurityConfig then acts
                    // only if security is still off, offering to enable it and saving again.
                    if (AddUsersToNodeSecurity(securityConfig, isGroup))
                    {
                        OutputProvider.WriteLine("Info: User added successfully.");
                        UpdateSecurityConfig(securityConfig);
                    }
                }
                else if (AccessLevel == AccessLevelSecurity.Cache)
                {
                    // The first cache with no configuration stops the loop, and caches listed
                    // after it are not handled. Each cache is read from the server named by the
                    // caller, as the cluster loops below move to other nodes.
                    string server = NCache.ServerName;
                    ICacheServer namedServer = cacheServer;
                    SecurityConfig namedSecurityConfig = securityConfig;
                    foreach (string cache in caches)
                    {
                        NCache.ServerName = server;
                        cacheServer = namedServer;
                        securityConfig = namedSecurityConfig;
                        // A null result means the cache is not configured on the named server, and
                        // the remaining caches are skipped.
                        CacheServerConfig serverConfig = cacheServer.GetNewConfiguration(cache);
                        if (serverConfig == null)
                        {
                            OutputProvider.WriteErrorLine("Error: store does not exist. ");
                            return;
                        }
                        ToolsUtil.VerifyClusterConfigurations(serverConfig, cache, null);
                        if (AddUsersToCacheSecurity(serverConfig, isGroup, cache))
                        {
                            OutputProvider.WriteLine("Info: User added successfully.");
                            // For clustered caches, each configured node's own map is read, given
                            // the controller settings and passed on, so security can be enabled
                            // node by node. A local cache reuses the map read at the start.
                            if (serverConfig.CacheSettings.CacheTopology.CacheType.CompareTo("local-cache") != 0)
                            {
                                //Setting new securityConfig from other nodes to add owner nodes to cache security
                                foreach (Alachisoft.NCache.Common.Net.Address address in serverConfig.CacheDeployment.Servers.GetAllConfiguredNodes())
                                {
                                    // This leaves NCache and cacheServer on the last node, which
                                    // is why the loop restores the named server at the start of
                                    // each cache.
                                    NCache.ServerName = address.IpAddress.ToString();
                                    cacheServer = NCache.GetCacheServer(TimeSpan.FromSeconds(30), true);
                                    securityConfig = cacheServer.GetSecurityMap();
                                    UpdateLdap(securityConfig);
                                    UpdateSecurityConfig(securityConfig);
                                }
                            }
                            else
                            {
                                UpdateSecurityConfig(securityConfig);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OutputProvider.WriteErrorLine("Error: " + ex.Message);
            }

        }

        /// <summary>
        /// Does nothing when security is already on. At admin level a "no" answer returns without
        /// saving. At cache level the map is saved even on "no", and a "yes" is cancelled when the
        /// administrator has neither users nor groups. For example, a "yes" with empty admin lists
        /// still saves the map, with Enabled false.
        /// </summary>
        private void UpdateSecurityConfig(SecurityConfig securityConfig)
        {
            if (!securityConfig.Enabled)
            {
                bool enableSecurity = AskEnableSecurity();
                if (!enableSecurity && AccessLevel != AccessLevelSecurity.Cache)
                {
                    return;
                }
                else if (enableSecurity)
                {
                    if (AccessLevel == AccessLevelSecurity.Cache)
                    {
                        if (securityConfig.Administrator.Users == null || securityConfig.Administrator.Users.Length == 0)
                        {
                            if (securityConfig.Administrator.Groups == null || securityConfig.Administrator.Groups.Length == 0)
                            {
                                OutputProvider.WriteErrorLine("Error: Failed to enable security as there are no users or groups in the security administrators list.");
                                enableSecurity = false;
                            }
                        }

                    }
                    securityConfig.Enabled = enableSecurity;
                }


                // The enable message is printed only when the answer was yes and was not cancelled
                // above.
                cacheServer.UpdateSecurity(securityConfig, EncryptionUtil.Encrypt(_adminName), EncryptionUtil.Encrypt(_adminPassword), false);
                if (enableSecurity)
                {
                    OutputProvider.WriteLine("Info: NCache security successfully enabled on " + NCache.ServerName + ".");
                }
            }
        }

        #region - SPECIFIC FUNCTIONS -

        /// <summary>
        /// Linear search comparing lowercased Ids; it returns default(T), which is null for
        /// reference types, when nothing matches.
        /// </summary>
        private T GetIdentity<T>(T[] identities, string Id) where T : IAdmin
        {
            foreach (var current in identities)
            {
                if (current.Id.ToLower() == Id.ToLower())
                {
                    return current;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Sets the DN in place on every entry whose Id matches without regard to case, and returns
        /// the same array.
        /// </summary>
        private T[] UpdateIdentity<T>(T[] identities, string Id, string newDN) where T : IAdmin
        {
            for (int i = 0; i < identities.Length; i++)
            {
                if (identities[i].Id.ToLower() == Id.ToLower())
                    identities[i].DN = newDN;
            }
            return identities;
        }

        /// <summary>
        /// Adds the identity to the cache's security, raises the config version and registers the
        /// config, either on every configured node or on the current server for a local cache.
        /// Failures on single nodes are reported and the loop moves on, and the method still
        /// returns true. A SecurityException becomes a credentials message, and other exceptions,
        /// including duplicate names from AddUser or AddGroup, go back to AddUserTask.
        /// </summary>
        private bool AddUsersToCacheSecurity(CacheServerConfig serverConfig, bool isGroup, string cache)
        {
            try
            {
                if (serverConfig.CacheSettings.Security == null)
                    serverConfig.CacheSettings.Security = new Config.Dom.Security();
                if (!isGroup)
                {
                    serverConfig = AddUser(serverConfig);
                }
                else
                {
                    serverConfig = AddGroup(serverConfig);
                }

                byte[] adminUser = null;
                byte[] adminPass = null;

                // When either value is empty, null is passed for both, although
                // VerifyAdminCredentials has already required both to be non-empty.
                if (_adminName != "" && _adminPassword != "")
                {
                    adminUser = EncryptionUtil.Encrypt(_adminName);
                    adminPass = EncryptionUtil.Encrypt(_adminPassword);
                }
                string action = "Adding user or group";
                string actionPast = "Add user or group";
                // Raised once before the loop, so every node receives the same number, e.g. 4
                // becomes 5 everywhere.
                serverConfig.ConfigVersion++;
                //If cache is not a local cache then we have to update the complete site
                if (serverConfig.CacheSettings.CacheTopology.CacheType.CompareTo("local-cache") != 0)
                {
                    //Perform operation on all configured Servers
                    foreach (Alachisoft.NCache.Common.Net.Address address in serverConfig.CacheDeployment.Servers.GetAllConfiguredNodes())
                    {
                        NCache.ServerName = address.IpAddress.ToString();
                        try
                        {
                            cacheServer = NCache.GetCacheServer(TimeSpan.FromSeconds(30), true);

                            OutputProvider.WriteLine("{0} in cache '{1}' on '{2}'.", action, cache, NCache.ServerName);
                            cacheServer.RegisterCache(cache, serverConfig, "", true, adminUser, adminPass, forcedUpdate: true, objLicense: null);
                        }
                        catch (Exception e)
                        {
                            OutputProvider.WriteErrorLine("Failed to {0} in cache '{1}' on '{2}'. ", actionPast, cache, NCache.ServerName);
                            OutputProvider.WriteErrorLine("Error Detail: '{0}'. ", e.Message);
                        }
                    }
                }
                else
                {
                    cacheServer.RegisterCache(cache, serverConfig, "", true, adminUser, adminPass, forcedUpdate: true, objLicense: null);
                }
                return true;
            }
            catch (System.Security.SecurityException)
            {
                throw new Exception("Error: Please provide user name and password for store nodes.");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a new Users array by copying each entry into a fresh User and then appending the
        /// new one. For example, existing "a" and "b" plus "c" gives three entries. Adding "A"
        /// throws before the array is assigned, so the config keeps its old list. Null entries are
        /// copied as users with a null Id and DN.
        /// </summary>
        private CacheServerConfig AddUser(CacheServerConfig serverConfig)
        {
            _newUsers.Clear();
            _newUsers.Add(new Common.User(UserOrGroupName, UserOrGroupDN));
            if (serverConfig.CacheSettings.Security.Users == null || serverConfig.CacheSettings.Security.Users.Length == 0)
            {
                // With no existing users, the array holds only the new user.
                serverConfig.CacheSettings.Security.Users = new User[_newUsers.Count];
                int i = 0;
                foreach (var user in _newUsers)
                {
                    serverConfig.CacheSettings.Security.Users[i] = new Common.User()
                    {
                        Id = user.Id,
                        DN = user.DN
                    };
                    i++;
                }
            }
            else
            {
                System.Collections.IEnumerator enu = serverConfig.CacheSettings.Security.Users.GetEnumerator();
                User[] users = new User[serverConfig.CacheSettings.Security.Users.Length + _newUsers.Count];
                int j = 0;
                while (enu.MoveNext())
                {
                    users[j] = new Common.User();
                    if (enu.Current != null) users[j].Id = ((User)enu.Current).Id;
                    if (enu.Current != null) users[j].DN = ((User)enu.Current).DN;
                    // Only _newUsers[0] is checked, without regard to case, as in GetIdentity.
                    if (users[j].Id != null && string.Equals(_newUsers[0].Id, users[j].Id, StringComparison.OrdinalIgnoreCase))
                        throw new Exception("New user name already exist.");
                    j++;
                }
                foreach (var user in _newUsers)
                {
                    users[j] = new Common.User()
                    {
                        Id = user.Id,
                        DN = user.DN
                    };
                    j++;
                }
                serverConfig.CacheSettings.Security.Users = users;
            }
            return serverConfig;
        }

        /// <summary>
        /// Works like AddUser for the groups list, throwing on a name that is already present and
        /// otherwise appending the new group.
        /// </summary>
        private CacheServerConfig AddGroup(CacheServerConfig serverConfig)
        {
            _newGroups.Clear();
            _newGroups.Add(new Group(UserOrGroupName, UserOrGroupDN));
            if (serverConfig.CacheSettings.Security.Groups == null || serverConfig.CacheSettings.Security.Groups.Length == 0)
            {
                serverConfig.CacheSettings.Security.Groups = new Group[_newGroups.Count];
                int i = 0;
                foreach (var group in _newGroups)
                {
                    serverConfig.CacheSettings.Security.Groups[i] = new Common.Group()
                    {
                        Id = group.Id,
                        DN = group.DN
                    };
                    i++;
                }
            }
            else
            {
                System.Collections.IEnumerator enu = serverConfig.CacheSettings.Security.Groups.GetEnumerator();
                Group[] groups = new Group[serverConfig.CacheSettings.Security.Groups.Length + _newGroups.Count];
                int j = 0;
                while (enu.MoveNext())
                {
                    groups[j] = new Group();
                    if (enu.Current != null) groups[j].Id = ((Group)enu.Current).Id;
                    if (enu.Current != null) groups[j].DN = ((Group)enu.Current).DN;
                    // The first new group is compared without regard to case, as in GetIdentity.
                    if (groups[j].Id != null && string.Equals(_newGroups[0].Id, groups[j].Id, StringComparison.OrdinalIgnoreCase))
                        throw new Exception("New group already exist.");
                    j++;
                }
                foreach (var group in _newGroups)
                {
                    groups[j] = new Group()
                    {
                        Id = group.Id,
                        DN = group.DN
                    };
                    j++;

                }
                serverConfig.CacheSettings.Security.Groups = groups;
            }
            return serverConfig;
        }

        /// <summary>
        /// Appends the identity under the lock and then saves the map to the current node. A
        /// duplicate found by GetIdentity without regard to case reports and returns false, so
        /// AddUserTask skips both the success message and UpdateSecurityConfig. A null map also
        /// returns false, and a failed save is reported and rethrown.
        /// </summary>
        private bool AddUsersToNodeSecurity(SecurityConfig securityConfig, bool isGroup)
        {
            if (securityConfig == null) return false;

            User[] users = null;
            Group[] groups = null;

            lock (_syncSecurityMap)
            {
                // A missing list counts as empty, so the identity joins the list of its own kind.
                users = securityConfig.Administrator.Users ?? new User[0];
                groups = securityConfig.Administrator.Groups ?? new Group[0];

                if (!isGroup && users != null)
                {
                    // AddUserTask clears _newUsers first, so the list holds only this identity
                    // here.
                    _newUsers.Add(new Common.User(UserOrGroupName, UserOrGroupDN));
                    foreach (var user in _newUsers)
                    {
                        if (GetIdentity<User>(users, user.Id) == null)
                        {
                            // The array goes through a list and back for each identity appended.
                            var updatedUsers = users.ToList<User>();
                            updatedUsers.Add(user);
                            users = updatedUsers.ToArray();
                        }
                        else
                        {
                            OutputProvider.WriteErrorLine("Info: User already exists");
                            return false;
                        }
                    }
                    securityConfig.Administrator.Users = users;
                }
                else if (groups != null)
                {
                    _newGroups.Add(new Group(UserOrGroupName, UserOrGroupDN));
                    foreach (var group in _newGroups)
                    {
                        if (GetIdentity<Group>(groups, group.Id) == null)
                        {
                            var updatedGroups = groups.ToList<Group>();
                            updatedGroups.Add(group);
                            groups = updatedGroups.ToArray();
                        }
                        else
                        {
                            OutputProvider.WriteErrorLine("Info: Group already exists");
                            return false;
                        }
                    }
                    securityConfig.Administrator.Groups = groups;
                }
            }
            try
            {
                OutputProvider.WriteLine("Info: Adding user or group on " + NCache.ServerName + ".");
                cacheServer.UpdateSecurity(securityConfig, EncryptionUtil.Encrypt(_adminName), EncryptionUtil.Encrypt(_adminPassword), false);
            }
            catch
            {
                OutputProvider.WriteErrorLine("Error : Failed to add user or group on " + NCache.ServerName + ".");
                throw;
            }
            return true;
        }

        #endregion

        #region - PUBLIC FUNCTIONS -

        /// <summary>
        /// Handles each server in turn. A server that cannot be reached is skipped, but a failed
        /// credential check ends the whole command. IsAdmin decides whether AddUserTask runs its
        /// extra permission checks.
        /// </summary>
        public void ConfigureNodeSecurity()
        {
            if (!ValidateParameters())
            {
                return;
            }

            // The logo is printed only once validation has passed.
            ToolsUtil.PrintLogo(OutputProvider,printLogo, TOOLNAME);

            foreach (string server in servers)
            {

                NCache.ServerName = server;
                // The same port is used for every server.
                NCache.Port = Port;

                cacheServer = NCache.GetCacheServer(TimeSpan.FromSeconds(30), true);
                // A null server is reported and skipped.
                if (cacheServer == null)
                {
                    OutputProvider.WriteErrorLine("Error: NCache service could not be contacted on server.");
                    continue;
                }

                if (!VerifyAdminCredentials())
                {
                    return;
                }

                bool invalidLocalAdmin = false;
                if (!UserVerfication.IsAdmin(UserOrGroupDN, server, _adminName, _adminPassword))
                {
                    invalidLocalAdmin = true;
                }

                AddUserTask(invalidLocalAdmin);

                // Reached only after a server has connected, so at cache level the first reachable
                // server is processed and later ones are left alone.
                if (AccessLevel == AccessLevelSecurity.Cache)
                    break; // For cache level security operation is performed on all the site
            }


        }

        /// <summary>
        /// Prompts only when no EnableSecurity value was given. "y" or "yes" in any case is stored
        /// as Yes, and any other non-empty answer as No. Because the answer is stored, later nodes
        /// in the cluster loop are not asked again, except after an empty reply. The method returns
        /// true only for Yes.
        /// </summary>
        private bool AskEnableSecurity()
        {
            string input = string.Empty;

            if (EnableSecurity == null)
            {
                OutputProvider.WriteLine("Do you want to enable security as well (Y or N)?");

                input = Console.ReadLine() ?? string.Empty;
            }

            // An empty answer leaves EnableSecurity null, which counts as no. When the switch was
            // given, input stays empty, so the given value is kept.
            if (input.ToLower() == "y" || input.ToLower() == "yes")
            {
                EnableSecurity = BinaryChoice.Yes;
            }
            else if (input != string.Empty)
            {
                EnableSecurity = BinaryChoice.No;
            }


            if (EnableSecurity == BinaryChoice.Yes)
            {
                return true;
            }
            return false;
        }
        #endregion

        public void InitializeCommandLinePrameters(string[] args)
        {
            object obj = this;
            CommandLineArgumentParser.CommandLineParser(ref obj, args);
        }

        /// <summary>
        /// The whole command runs here, and ProcessRecord does nothing. OutputProvider is set first
        /// so the catch can report any exception that escapes.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                this.OutputProvider = new PowerShellOutputConsole(this);
                this.TOOLNAME = "Add-NCacheUserOrGroup";
                this.ConfigureNodeSecurity();
            }
            catch (Exception exc)
            {
                OutputProvider.WriteErrorLine(exc);
            }
        }
        protected override void ProcessRecord()
        {
        }
    }
}
