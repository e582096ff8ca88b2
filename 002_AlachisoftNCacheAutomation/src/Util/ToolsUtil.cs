using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Common.AssemblyBrowser;
using Alachisoft.NCache.Common.Net;
using Alachisoft.NCache.Config.NewDom;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Web.Caching;

namespace Alachisoft.NCache.Automation.Util
{
    /// <summary>
    /// Helpers shared by the cmdlets.
    /// </summary>
    public static class ToolsUtil
    {
        /// <summary>
        /// Writes the tool's name and version, then a blank line, unless printLogo is false.
        /// </summary>
        public static void PrintLogo(IOutputConsole outputProvider, bool printLogo, string toolName)
        {
            if (printLogo)
            {
                outputProvider.WriteLine(toolName + " Version " + typeof(ToolsUtil).Assembly.GetName().Version);
                outputProvider.WriteLine(string.Empty);
            }
        }

        /// <summary>
        /// Splits a comma-separated server list, trimming each name and leaving out empty ones.
        /// </summary>
        public static ArrayList GetServers(string servers)
        {
            ArrayList list = new ArrayList();
            foreach (string server in servers.Split(','))
            {
                if (server.Trim().Length > 0)
                {
                    list.Add(server.Trim());
                }
            }
            return list;
        }

        /// <summary>
        /// The name shown to users for a store kind of a cache configuration; defaultName for a
        /// kind it does not know.
        /// </summary>
        public static string GetStoreDisplayName(string store, string defaultName)
        {
            switch (store)
            {
                case "distributed-cache":
                    return "Distributed Cache";
                case "distributed-cache-persistence":
                    return "Distributed Cache with Persistence";
                default:
                    return defaultName;
            }
        }

        /// <summary>
        /// True for an IPv6 address or a dotted IPv4 address of four parts, for example
        /// "203.0.113.10"; false for names and for short forms such as "10.1".
        /// </summary>
        public static bool IsValidIP(string ip)
        {
            IPAddress address;
            if (string.IsNullOrEmpty(ip) || !IPAddress.TryParse(ip.Trim(), out address))
            {
                return false;
            }
            return address.AddressFamily == AddressFamily.InterNetworkV6 || ip.Trim().Split('.').Length == 4;
        }

        /// <summary>
        /// Puts each server of a comma-separated list into the initialization parameters, so the
        /// client connects to those servers. An empty list leaves the parameters as they are.
        /// </summary>
        public static CacheInitParams AddServersInCacheInitParams(string servers, CacheInitParams initParams)
        {
            if (!string.IsNullOrEmpty(servers))
            {
                ArrayList list = GetServers(servers);
                CacheServerInfo[] serverList = new CacheServerInfo[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    serverList[i] = new CacheServerInfo((string)list[i], CacheConfigManager.NCacheTcpPort);
                }
                initParams.ServerList = serverList;
            }
            return initParams;
        }

        /// <summary>
        /// Checks that a cache's configuration can be worked on across its cluster: it must be
        /// the named cache's, and a clustered cache must list its nodes. When a server is given,
        /// it must be one of them. A null configuration passes, because each caller reports a
        /// missing cache itself.
        /// </summary>
        public static void VerifyClusterConfigurations(CacheServerConfig serverConfig, string cacheName, string serverName = null)
        {
            if (serverConfig == null)
            {
                return;
            }
            if (!string.Equals(serverConfig.Name, cacheName, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("The configuration read is not the configuration of cache '" + cacheName + "'.");
            }
            if (serverConfig.CacheSettings.CacheType != "clustered-cache")
            {
                return;
            }
            bool hasNodes = false;
            bool serverFound = serverName == null;
            foreach (Address address in serverConfig.CacheDeployment.Servers.GetAllConfiguredNodes())
            {
                hasNodes = true;
                serverFound = serverFound || address.IpAddress.ToString() == serverName;
            }
            if (!hasNodes)
            {
                throw new Exception("No server is configured for the clustered cache '" + cacheName + "'.");
            }
            if (!serverFound)
            {
                throw new Exception("'" + serverName + "' is not a server of the clustered cache '" + cacheName + "'.");
            }
        }

        public static string GetDNOfUser(User user)
        {
            return user.DN;
        }

        public static string GetDNOfGroup(Group group)
        {
            return group.DN;
        }

        /// <summary>
        /// The DN stored for the administrator of that name, compared without regard to case;
        /// null when the security map does not list it.
        /// </summary>
        public static string GetAdminDnFromSecurityConfig(SecurityConfig securityConfig, string adminName)
        {
            if (securityConfig.Administrator != null && securityConfig.Administrator.Users != null)
            {
                foreach (User user in securityConfig.Administrator.Users)
                {
                    if (string.Equals(user.Id, adminName, StringComparison.OrdinalIgnoreCase))
                    {
                        return user.DN;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The address that this machine's service binds to: its first IPv4 address that is not
        /// a loopback, else 127.0.0.1.
        /// </summary>
        public static string GetServiceBindedIP()
        {
            try
            {
                foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(address))
                    {
                        return address.ToString();
                    }
                }
            }
            catch (SocketException)
            {
            }
            return IPAddress.Loopback.ToString();
        }

        /// <summary>
        /// Reads the assembly at path without loading it and checks that it defines className
        /// (by full name, nested types as "Outer+Inner"); a ".jar" file is a Java provider, whose
        /// archive must hold the class. On success isJava says which it was and, for a .NET
        /// assembly, assemblyDetails describes it. The four flags name the kind of provider the
        /// class is for, which the error message uses. Throws when the file is missing, is not an
        /// assembly or lacks the class.
        /// </summary>
        public static void ExtractAssembly(string path, bool isReadThru, bool isWriteThru, bool isLoader, bool isRefresher, string className, ref bool isJava, ref AssemblyDef assemblyDetails)
        {
            string kind = isReadThru ? "read-through provider" : isWriteThru ? "write-through provider" : isLoader ? "loader" : isRefresher ? "refresher" : "provider";
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Assembly '" + path + "' does not exist.", path);
            }
            if (path.EndsWith(".jar", StringComparison.OrdinalIgnoreCase))
            {
                using (ZipArchive jar = ZipFile.OpenRead(path))
                {
                    if (jar.GetEntry(className.Replace('.', '/') + ".class") == null)
                    {
                        throw new Exception("The " + kind + " class '" + className + "' is not found in '" + Path.GetFileName(path) + "'.");
                    }
                }
                isJava = true;
                return;
            }
            AssemblyDef assembly = AssemblyDef.LoadAssembly(path);
            if (Array.IndexOf(assembly.Types, className) < 0)
            {
                throw new Exception("The " + kind + " class '" + className + "' is not found in the assembly '" + assembly.FullName + "'.");
            }
            isJava = false;
            assemblyDetails = assembly;
        }
    }
}
