// Stand-in for the directory (domain controllers) against which the tools verify users and
// groups. The directory is the file directory.json in the state folder (StandInHome.Folder): the
// controllers that can be reached, the users (name, DN, password) and the groups (DN, member DNs).
// A controller that is not listed cannot be reached; a missing file is an empty directory.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Runtime.Exceptions;
using Alachisoft.NCache.Stubs;

namespace Alachisoft.NCache.Common
{
    /// <summary>
    /// The controller that verified an identity, or None.
    /// </summary>
    public enum DomainControllerType
    {
        None,
        Primary,
        Secondary
    }

    /// <summary>
    /// Checks identities and callers against the directory and a node's security map.
    /// </summary>
    public static class UserVerfication
    {
        /// <summary>
        /// Looks the DN up, binding as the caller, on the primary controller, else on the secondary.
        /// isGroup tells whether the DN is a group.
        /// </summary>
        public static DomainControllerType VerifyUser(string server, string userName, string password, string adminDN, string dn, string name, string primaryController, int primaryPort, out bool isGroup, string secondaryController, int secondaryPort)
        {
            DirectoryFile directory = DirectoryFile.Load();
            isGroup = directory.FindGroup(dn) != null;
            if (directory.FindCaller(userName, password) == null || (!isGroup && directory.FindUser(dn) == null))
            {
                return DomainControllerType.None;
            }
            if (directory.Reaches(primaryController, primaryPort))
            {
                return DomainControllerType.Primary;
            }
            if (directory.Reaches(secondaryController, secondaryPort))
            {
                return DomainControllerType.Secondary;
            }
            return DomainControllerType.None;
        }

        /// <summary>
        /// True when the caller (name and password right) is the DN or a member of the group it names.
        /// </summary>
        public static bool IsAdmin(string dn, string server, string userName, string password)
        {
            DirectoryFile directory = DirectoryFile.Load();
            DirectoryUser caller = directory.FindCaller(userName, password);
            return caller != null && (Same(caller.DN, dn) || directory.IsMember(dn, caller));
        }

        /// <summary>
        /// True when the caller (name and password right) is one of the node's administrators (the
        /// server's security map) or a member of one of its groups, or the map lists none.
        /// </summary>
        public static bool VerifyNodeAministrator(string server, string userName, string password)
        {
            SecurityConfig securityConfig;
            using (NCacheRPCService service = new NCacheRPCService(server))
            using (ICacheServer cacheServer = service.GetCacheServer(TimeSpan.FromSeconds(30), true))
            {
                securityConfig = cacheServer.GetSecurityMap();
            }
            DirectoryFile directory = DirectoryFile.Load();
            DirectoryUser caller = directory.FindCaller(userName, password);
            return caller != null && (ListsNone(securityConfig) || IsAdministrator(securityConfig, directory, caller));
        }

        /// <summary>
        /// Throws a SecurityException unless the caller is one of the map's administrators or a
        /// member of one of its groups; passes while the map lists none.
        /// </summary>
        public static void VerifyUserInConfig(SecurityConfig securityConfig, string userName, string password, string primaryController, int primaryPort, string secondaryController, int secondaryPort)
        {
            if (ListsNone(securityConfig))
            {
                return;
            }
            DirectoryFile directory = DirectoryFile.Load();
            if (!IsAdministrator(securityConfig, directory, directory.FindCaller(userName, password)))
            {
                throw new SecurityException("The given credentials are not those of an administrator in the security configuration.");
            }
        }

        private static bool ListsNone(SecurityConfig securityConfig)
        {
            Administrator admins = securityConfig?.Administrator;
            return admins == null || (admins.Users == null || admins.Users.Length == 0) && (admins.Groups == null || admins.Groups.Length == 0);
        }

        private static bool IsAdministrator(SecurityConfig securityConfig, DirectoryFile directory, DirectoryUser caller)
        {
            if (caller == null)
            {
                return false;
            }
            Administrator admins = securityConfig.Administrator;
            return (admins.Users ?? new User[0]).Any(u => u != null && Same(u.DN, caller.DN))
                || (admins.Groups ?? new Group[0]).Any(g => g != null && directory.IsMember(g.DN, caller));
        }

        private static bool Same(string a, string b)
        {
            return a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The directory file's contents.
        /// </summary>
        internal class DirectoryFile
        {
            public const string FileName = "directory.json";

            public DirectoryController[] Controllers { get; set; } = new DirectoryController[0];

            public DirectoryUser[] Users { get; set; } = new DirectoryUser[0];

            public DirectoryGroup[] Groups { get; set; } = new DirectoryGroup[0];

            public static DirectoryFile Load()
            {
                string path = Path.Combine(StandInHome.Folder, FileName);
                if (!File.Exists(path))
                {
                    return new DirectoryFile();
                }
                JsonSerializerOptions options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
                return JsonSerializer.Deserialize<DirectoryFile>(File.ReadAllText(path), options) ?? new DirectoryFile();
            }

            public bool Reaches(string name, int port)
            {
                return (Controllers ?? new DirectoryController[0]).Any(c => c != null && Same(c.Name, name) && c.Port == port);
            }

            public DirectoryUser FindUser(string dn)
            {
                return (Users ?? new DirectoryUser[0]).FirstOrDefault(u => u != null && Same(u.DN, dn));
            }

            public DirectoryGroup FindGroup(string dn)
            {
                return (Groups ?? new DirectoryGroup[0]).FirstOrDefault(g => g != null && Same(g.DN, dn));
            }

            /// <summary>
            /// The user with this name and password, or null.
            /// </summary>
            public DirectoryUser FindCaller(string userName, string password)
            {
                return (Users ?? new DirectoryUser[0]).FirstOrDefault(u => u != null && Same(u.Name, userName) && password != null && u.Password == password);
            }

            public bool IsMember(string groupDN, DirectoryUser user)
            {
                DirectoryGroup group = FindGroup(groupDN);
                return group != null && (group.Members ?? new string[0]).Any(m => Same(m, user.DN));
            }
        }

        internal class DirectoryController
        {
            public string Name { get; set; }

            public int Port { get; set; }
        }

        internal class DirectoryUser
        {
            public string Name { get; set; }

            public string DN { get; set; }

            public string Password { get; set; }
        }

        internal class DirectoryGroup
        {
            public string DN { get; set; }

            public string[] Members { get; set; }
        }
    }
}
