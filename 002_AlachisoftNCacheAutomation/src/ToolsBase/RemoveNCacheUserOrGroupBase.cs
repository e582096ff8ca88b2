/*
 * Removes one named user or group from NCache security: from a server's security administrators
 * list, or from the security lists of one or more caches, depending on AccessLevel. PowerShell
 * runs everything from BeginProcessing. RemoveNCacheUserOrGroup validates input, then for each
 * server it connects, checks the admin credentials and calls RemoveUserGroupTask. That method
 * checks node permissions and branches to the node path or the cache path. The cacheServer, NCache
 * and credential fields carry state between these methods, so connecting and
 * VerifyAdminCredentials must come before the task. Node changes are saved through UpdateSecurity,
 * and cache changes are re-registered on the cache's nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Config.NewDom;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Common.Net;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Tools.Common;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.ToolsParametersBase;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    /// <summary>
    /// Exposed to PowerShell as Remove-NCacheUserOrGroup; InitializeCommandLinePrameters can fill
    /// the same parameters from an argument array instead.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, "NCacheUserOrGroup")]
    public class RemoveNCacheUserOrGroupBase : RemoveNCacheUserOrGroupParameters, IConfiguration
    {
        /// <summary>
        /// Created with an empty server name. ServerName is reassigned before each connection, here
        /// and in the cache-level push, so it names whichever server was contacted last. That name
        /// is what the permission checks and messages use.
        /// </summary>
        private NCacheRPCService NCache = new NCacheRPCService("");
        /// <summary>
        /// Connection shared by every step. It points at the current server during the server loop,
        /// but RemoveUsersFromCacheSecurity replaces it with each node it registers the cache on.
        /// </summary>
        ICacheServer cacheServer;
        string[] servers;

        /// <summary>
        /// Set only at Cache access level and split without trimming, so "a, b" yields "a" and "
        /// b".
        /// </summary>
        string[] caches;
        /// <summary>
        /// Held while the security lists are read, edited and written back into the config object;
        /// the network calls that follow run outside it.
        /// </summary>
        private object _syncSecurityMap = new object();
        /// <summary>
        /// Filled by VerifyAdminCredentials. Used for the node-administrator checks and, encrypted,
        /// for UpdateSecurity and RegisterCache.
        /// </summary>
        private string _adminName = string.Empty;
        private string _adminPassword = string.Empty;
        private string _dn;
        /// <summary>
        /// Both removal paths walk every entry here and stop at the first one that cannot be found.
        /// </summary>
        private List<string> _identitiesToRemove = new List<string>();
        /// <summary>
        /// Checks the required input and splits the comma-separated server and cache lists. Server
        /// names are trimmed. Cache names are required and split only at the Cache access level.
        /// </summary>
        public bool ValidateParameters()
        {            
            // Whitespace-only names are rejected here. The server check below tests only for
            // exactly empty, and the cache check tests for null or empty.
            if (String.IsNullOrWhiteSpace(this.UserOrGroupName))
            {
                OutputProvider.WriteErrorLine("Error: User or group name not specified.");
                return false;
            }
            if (this.Server == string.Empty)
            {
                OutputProvider.WriteErrorLine("Error: Server not specified.");
                return false;
            }

            servers = Server.Split(',', StringSplitOptions.TrimEntries);

                // At Admin level no cache names are needed, and caches stays null.
                if (AccessLevel == null)
                {
                    OutputProvider.WriteErrorLine("Error: Access Level not specified.");
                    return false;
                }
                if (AccessLevel == AccessLevelSecurity.Cache)
                {
                    if (string.IsNullOrEmpty(CacheName))
                    {
                        OutputProvider.WriteErrorLine("Error: Cache Name not specified.");
                        return false;
                    }
                    caches = CacheName.Split(',');
                }

            return true;
        }
        /// <summary>
        /// Copies the user name and plain-text password out of AdminCredentials into the fields,
        /// and fails if either is empty. RemoveNCacheUserOrGroup calls it after each successful
        /// connection and ends the whole command on failure.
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
        private void UpdateLdap(SecurityConfig securityConfig)
        {
            if (!string.IsNullOrEmpty(DomainController))
            {
                securityConfig.DomainController = new DomainController()
                {
                    DomainControllerName = DomainController,
                    Port = DomainControllerPort
                };
            }
            if (!string.IsNullOrEmpty(SecondaryDomainController))
            {
                securityConfig.SecondaryDomainController = new DomainController()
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
        /// Checks that the admin account administers the current node and loads the node's security
        /// map. Unless that map has no administrators at all, it also checks the admin against the
        /// map. It then removes the identity at node level, or cache by cache at Cache level. Any
        /// exception, including a missing map, ends here as one error line.
        /// </summary>
        private void RemoveUserGroupTask()
        {
            // True when the node has no administrators. VerifyUserInConfig is then skipped, and
            // the cache path instead requires UserVerfication.IsAdmin to accept one of the cache's
            // own users or groups.
            bool verifyingAdmin = false;

            if (!UserVerfication.VerifyNodeAministrator(NCache.ServerName, _adminName, _adminPassword))
            {
                OutputProvider.WriteErrorLine("Error: You do not have sufficient permissions to perform this operation.");
                return;
            }

            try
            {
                _identitiesToRemove.Add(this.UserOrGroupName);

                cacheServer.IsSecurityEnabled();
                SecurityConfig oldSecurityConfig = cacheServer.GetSecurityMap();

                if (oldSecurityConfig == null)
                {
                    throw new Exception("Security.ncconf not found.");
                }

                // Example: Users empty and Groups null make verifyingAdmin true; a single entry in
                // either list keeps it false.
                if (oldSecurityConfig.Administrator.Users == null || oldSecurityConfig.Administrator.Users.Length == 0)
                {
                    if (oldSecurityConfig.Administrator.Groups == null || oldSecurityConfig.Administrator.Groups.Length == 0)
                    {
                        verifyingAdmin = true;
                    }
                }
                if (!verifyingAdmin)
                    UserVerfication.VerifyUserInConfig(oldSecurityConfig, _adminName, _adminPassword, DomainController, DomainControllerPort, SecondaryDomainController, SecondaryDomainControllerPort);

                if (this.AccessLevel == AccessLevelSecurity.Admin)
                {
                    RemoveUsersFromNodeSecurity(oldSecurityConfig);
                }
                else if (this.AccessLevel == AccessLevelSecurity.Cache)
                {
                    // Each cache is loaded and re-registered on its own. A null configuration
                    // returns at once, so caches after it stay unchanged while earlier ones keep
                    // their edits.
                    foreach (string cacheName in caches)
                    {
                        CacheServerConfig serverConfig = cacheServer.GetNewConfiguration(cacheName);
                        if (serverConfig == null)
                        {
                            OutputProvider.WriteErrorLine("Error: store does not exist. ");
                            return;
                        }
                        ToolsUtil.VerifyClusterConfigurations(serverConfig, cacheName, null);
                        RemoveUsersFromCacheSecurity(serverConfig, cacheName, oldSecurityConfig, verifyingAdmin);
                    }
                }
            }
            catch (System.Exception e)
            {
                OutputProvider.WriteErrorLine("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Called when the node's administrator list has just become empty. If security is on, the
        /// user must agree to turn it off; a refusal writes an error, saves nothing and returns
        /// false. Otherwise the config, with Enabled cleared if it was set, is sent with
        /// UpdateSecurity and true is returned. type is lower-cased only for the message.
        /// </summary>
        private bool DisablingSecurity(SecurityConfig securityConfig, string type)
        {
            type = type.ToLower();
            if (securityConfig.Enabled)
            {
                if (AskDisableSecurity())
                    securityConfig.Enabled = false;
                else
                {
                    OutputProvider.WriteErrorLine("Error: Failed to remove " + type + " " + UserOrGroupName + " because this " + type + " is the last " + type + " in the security administrators list and removing it would disable security on the server.");
                    return false;
                }
            }
            cacheServer.UpdateSecurity(securityConfig, EncryptionUtil.Encrypt(_adminName), EncryptionUtil.Encrypt(_adminPassword), false);
            return true;
        }
        /// <summary>
        /// Edits the cache's own user and group lists inside serverConfig and re-registers the
        /// cache. Each identity is looked up among users first, then groups, ignoring case. When
        /// checkLocalAdmin is true, IsAdmin must accept at least one DN in the list where the
        /// identity was found. A missing identity or a failed check writes an error and returns
        /// before anything is written back. Clustered caches go to every configured node, local
        /// caches only to the current server.
        /// </summary>
        private void RemoveUsersFromCacheSecurity(CacheServerConfig serverConfig, string cache, SecurityConfig securityConfig, bool checkLocalAdmin)
        {
            try
            {
                string type = string.Empty;
                // Never reset once set, so with several identities only the first one found
                // triggers the DN search.
                bool isAdmin = false;
                lock (_syncSecurityMap)
                {
                    User[] users = serverConfig.CacheSettings.Security != null ? serverConfig.CacheSettings.Security.Users : null;
                    Group[] groups = serverConfig.CacheSettings.Security != null ? serverConfig.CacheSettings.Security.Groups : null;
                    // No security section, or both lists empty or missing, means there is nothing
                    // to remove.
                    if (serverConfig.CacheSettings.Security == null || (users == null || users.Length == 0) && (groups == null || groups.Length == 0))
                    {
                        OutputProvider.WriteErrorLine("Error: No such identity exists.");
                        return;
                    }
                    List<User> oldUsersList = new List<User>();
                    List<Group> oldGroupsList = new List<Group>();
                    if (users != null || groups != null)
                    {
                        // Working copies. A copy stays null when its array was null, but that copy
                        // is never edited, because the lookup below sends null arrays on to the
                        // other list or to the error.
                        oldUsersList = (users != null) ? users.ToList() : null;
                        oldGroupsList = (groups != null) ? groups.ToList() : null;

                        foreach (string user in _identitiesToRemove)
                        {
                            // RemoveIdentityById only reports membership; the removal itself is
                            // done on the working lists.
                            if (users == null || !RemoveIdentityById(users, user))
                            {
                                if (groups == null || !RemoveIdentityById(groups, user))
                                {
                                    OutputProvider.WriteErrorLine("Error: User or Group does not exist.");
                                    return;
                                }
                                else
                                {
                                    if (checkLocalAdmin)
                                    {
                                        for (int i = 0; i < groups.Length; i++)
                                        {
                                            if (UserVerfication.IsAdmin(groups[i].DN, NCache.ServerName, _adminName, _adminPassword))
                                            {
                                                isAdmin = true;
                                                break;
                                            }
                                        }

                                        if (!isAdmin)
                                        {
                                            OutputProvider.WriteErrorLine("Error: You do not have sufficient permissions to perform this operation.");
                                            return;
                                        }
                                    }

                                    // GetIdentity returns the element from groups itself, which
                                    // the copy also holds, so Remove finds it.
                                    oldGroupsList.Remove(GetIdentity(groups, user));
                                    type = "Group";
                                }

                            }
                            else
                            {
                                if (checkLocalAdmin)
                                {
                                    for (int i = 0; i < users.Length; i++)
                                    {
                                        if (UserVerfication.IsAdmin(users[i].DN, NCache.ServerName, _adminName, _adminPassword))
                                        {
                                            isAdmin = true;
                                            break;
                                        }
                                    }

                                    if (!isAdmin)
                                    {
                                        OutputProvider.WriteErrorLine("Error: You do not have sufficient permissions to perform this operation.");
                                        return;
                                    }
                                }


                                oldUsersList.Remove(GetIdentity(users, user));
                                type = "User";
                            }
                        }

                        // A null working list becomes an empty array, so both fields end up
                        // non-null after a successful removal.
                        users = (oldUsersList != null) ? oldUsersList.ToArray() : new List<User>().ToArray();
                        groups = (oldGroupsList != null) ? oldGroupsList.ToArray() : new List<Group>().ToArray();

                        serverConfig.CacheSettings.Security.Users = users;
                        serverConfig.CacheSettings.Security.Groups = groups;
                    }
                }

                try
                {
                    byte[] adminUser = null;
                    byte[] adminPass = null;

                    // Credentials are encrypted and sent only when both are non-empty; otherwise
                    // RegisterCache receives null for both.
                    if (_adminName != "" && _adminPassword != "")
                    {
                        adminUser = EncryptionUtil.Encrypt(_adminName);
                        adminPass = EncryptionUtil.Encrypt(_adminPassword);
                    }
                    // Raised once before the push, so every node receives the same ConfigVersion.
                    serverConfig.ConfigVersion++;

                    // Any cache type other than the exact text "local-cache" counts as clustered
                    // and is pushed to every configured node.
                    if (serverConfig.CacheSettings.CacheTopology.CacheType.CompareTo("local-cache") != 0)
                    {
                        foreach (Address server in serverConfig.CacheDeployment.Servers.GetAllConfiguredNodes())
                        {
                            // This reassigns the shared NCache and cacheServer fields, so after
                            // the loop they refer to the last node.
                            NCache.ServerName = server.IpAddress.ToString();
                            try
                            {
                                cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);

                                OutputProvider.WriteLine("Removing identity from '{0}'.", NCache.ServerName);                               
                                cacheServer.RegisterCache(cache, serverConfig, "", true, adminUser, adminPass, true, null);
                                OutputProvider.WriteLine("Info: " + type + " " + UserOrGroupName + " has been removed successfully from " + NCache.ServerName + ".");
                            }
                            catch (Exception ex)
                            {
                                // A node that cannot be reached or rejects the registration is
                                // reported and skipped; the remaining nodes still get the config.
                                OutputProvider.WriteErrorLine("Failed to Remove User or Group from '{0}'. ", NCache.ServerName);
                                    OutputProvider.WriteErrorLine("Error Detail: '{0}'. ", ex.Message);
                            }
                        }
                    }
                    else
                    {
                        // A local cache is registered only on the server cacheServer is already
                        // connected to.
                        cacheServer.RegisterCache(cache, serverConfig, "", true, adminUser, adminPass, true, null);
                        OutputProvider.WriteLine("Info: " + type + " " + UserOrGroupName + " has been removed successfully.");
                    }
                }
                catch (System.Security.SecurityException)
                {
                    // A SecurityException that escapes the per-node handling, such as one from the
                    // local-cache registration, becomes a plain exception that RemoveUserGroupTask
                    // prints.
                    throw new Exception("Error: Please provide user name and password for cache nodes.");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Same lookup and removal as the cache path, applied to the node's Administrator lists and
        /// without the IsAdmin check. If security is enabled and no users or groups remain,
        /// DisablingSecurity decides whether to save. Otherwise the edited config goes straight
        /// back through UpdateSecurity on the current server. A missing identity writes an error
        /// and saves nothing.
        /// </summary>
        private void RemoveUsersFromNodeSecurity(SecurityConfig securityConfig)
        {
            try
            {
                User[] users = null;
                Group[] groups = null;
                if (securityConfig == null)
                {
                    return;
                }
                string type = string.Empty;
                lock (_syncSecurityMap)
                {
                    users = securityConfig.Administrator.Users;
                    groups = securityConfig.Administrator.Groups;
                    List<User> oldUsersList = new List<User>();
                    List<Group> oldGroupsList = new List<Group>();
                    if (users != null || groups != null)
                    {
                        oldUsersList = (users != null) ? users.ToList() : null;
                        oldGroupsList = (groups != null) ? groups.ToList() : null;

                        foreach (string user in _identitiesToRemove)
                        {
                            if (users == null || !RemoveIdentityById(users, user))
                            {
                                if (groups == null || !RemoveIdentityById(groups, user))
                                {
                                    OutputProvider.WriteErrorLine("Error: User or Group does not exist.");
                                    return;
                                }
                                else
                                {
                                    oldGroupsList.Remove(GetIdentity(groups, user));
                                    type = "Group";
                                }

                            }
                            else
                            {
                                oldUsersList.Remove(GetIdentity(users, user));
                                type = "User";
                            }
                        }

                        users = (oldUsersList != null) ? oldUsersList.ToArray() : new User[0];
                        groups = (oldGroupsList != null) ? oldGroupsList.ToArray() : new Group[0];

                        securityConfig.Administrator.Users = users;
                        securityConfig.Administrator.Groups = groups;
                    }
                }
                // Example: one admin user, no groups. Removing that user leaves both arrays empty,
                // so with security enabled the user is asked before anything is saved.
                if (securityConfig.Enabled && users.Length < 1 && groups.Length < 1)
                {
                    // On refusal DisablingSecurity has already written the error, so nothing more
                    // is printed here.
                    if (DisablingSecurity(securityConfig, type))
                    {
                        OutputProvider.WriteLine("Info: NCache security successfully disabled on " + NCache.ServerName + ".");
                        OutputProvider.WriteLine("Info: " + type + " " + UserOrGroupName + " has been removed successfully from " + NCache.ServerName + ".");
                    }
                }
                else
                {
                    cacheServer.UpdateSecurity(securityConfig, EncryptionUtil.Encrypt(_adminName), EncryptionUtil.Encrypt(_adminPassword), false);
                        OutputProvider.WriteLine("Info: " + type + " " + UserOrGroupName + " has been removed successfully from " + NCache.ServerName + ".");
                }
            }
            catch (System.Exception e)
            {
                OutputProvider.WriteErrorLine("Error: " + e.Message);
            }
        }
        /// <summary>
        /// Linear search matching Id ignoring case. It returns the first match, or default(T) when
        /// there is none.
        /// </summary>
        private T GetIdentity<T>(T[] identities, string Id) where T : IAdmin
        {
            foreach (T identity in identities)
                if (identity.Id.ToLower() == Id.ToLower())
                    return identity;

            return default(T);
        }

        /// <summary>
        /// Returns whether userToRemove is present. The removal happens on a local copy, so the
        /// array passed in is not changed.
        /// </summary>
        private bool RemoveIdentityById<T>(T[] users, string userToRemove) where T : IAdmin
        {
            bool isRemoved = false;
            T removeUser = GetIdentity(users, userToRemove);
            List<T> list = users.ToList();

            if (removeUser != null)
            {
                list.Remove(removeUser);
                isRemoved = true;
            }
            return isRemoved;
        }

        /// <summary>
        /// Validates once, then handles each server in turn. For each server, _dn comes from the
        /// first admin user or group; at cache level it falls back to the first listed cache's own
        /// list. The command stops when neither has any entry. Cache level processes only the first
        /// server, because the cache path already pushes the config to every configured node.
        /// </summary>
        public void RemoveNCacheUserOrGroup()
        {
            if (!ValidateParameters())
                return;

            ToolsUtil.PrintLogo(OutputProvider, printLogo , TOOLNAME);
            foreach (string server in servers)
            {
                this.NCache.ServerName = server;
                this.NCache.Port = Port;               
                // Each server gets a new connection using the cmdlet's Port exactly as given.
                cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);

                // An unreachable server is skipped, and the loop moves to the next one.
                if (cacheServer == null)
                {
                    OutputProvider.WriteErrorLine("Error: NCache service could not be contacted on server.");
                    continue;
                }
                // A credential failure ends the whole command, not just this server.
                if (!VerifyAdminCredentials())
                    return;

                SecurityConfig securityConfig = cacheServer.GetSecurityMap();

                if (securityConfig.Administrator.Users != null && securityConfig.Administrator.Users.Length != 0)
                    _dn = ToolsUtil.GetDNOfUser(securityConfig.Administrator.Users[0]);
                else if (securityConfig.Administrator.Groups != null && securityConfig.Administrator.Groups.Length != 0)
                    _dn = ToolsUtil.GetDNOfGroup(securityConfig.Administrator.Groups[0]);
                else
                {
                    if (AccessLevel == AccessLevelSecurity.Cache)
                    {
                        Config.Dom.CacheServerConfig cacheConfig = cacheServer.GetCacheConfiguration(caches[0]);
                        if (cacheConfig?.Security?.Users != null && cacheConfig.Security.Users.Length != 0)
                            _dn = ToolsUtil.GetDNOfUser(cacheConfig.Security.Users[0]);
                        else if (cacheConfig?.Security?.Groups != null && cacheConfig.Security.Groups.Length != 0)
                            _dn = ToolsUtil.GetDNOfGroup(cacheConfig.Security.Groups[0]);
                        else
                        {
                            OutputProvider.WriteErrorLine("Error: There are no users or groups in the security administrators list to remove.");
                            return;
                        }
                    }
                    else
                    {
                        OutputProvider.WriteErrorLine("Error: There are no users or groups in the security administrators list to remove.");
                        return;
                    }
                }
                RemoveUserGroupTask();
                if (AccessLevel == AccessLevelSecurity.Cache)
                    break;
            }
            return;
        }

        /// <summary>
        /// If DisableSecurity was supplied as a parameter, there is no prompt, and only Yes returns
        /// true. Otherwise the console answer is compared ignoring case: "Y" or "YES" proceeds,
        /// while any other answer, or end of input, returns false.
        /// </summary>
        private bool AskDisableSecurity()
        {
            string choice = string.Empty;
            if (DisableSecurity == null)
            {
                OutputProvider.WriteLine("Please note that removing the last user or group from the security administrators list will result in disabling security on the server. Do you want to proceed with the removal? (Y or N)?");
                choice = Console.ReadLine() ?? string.Empty;
            }
            if (choice.ToLower() == "y" || choice.ToLower() == "yes")
                DisableSecurity = BinaryChoice.Yes;

            if (DisableSecurity == BinaryChoice.Yes)
                return true;

            return false;
        }
        /// <summary>
        /// Passes this instance to the command-line parser so it can fill the parameter properties
        /// from args.
        /// </summary>
        public void InitializeCommandLinePrameters(string[] args)
        {
            object obj = this;
            CommandLineArgumentParser.CommandLineParser(ref obj, args);
        }
        
        #region Overridden Functions for Powershell
        /// <summary>
        /// All the work runs here, once per invocation, with output sent to this cmdlet.
        /// ProcessRecord is empty. An exception that escapes is written as an error line.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                OutputProvider = new PowerShellOutputConsole(this);
                TOOLNAME = "Remove-NCacheUserOrGroup";
                this.RemoveNCacheUserOrGroup();
            }
            catch (Exception ex)
            {
                OutputProvider.WriteErrorLine(ex);
            }
        }


        protected override void ProcessRecord()
        {
        }

      
        #endregion
    }

}
