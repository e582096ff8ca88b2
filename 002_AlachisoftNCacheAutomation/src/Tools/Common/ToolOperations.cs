/*
 * Copies an assembly, and the files of a dependency folder, to the servers of one cache. All files
 * are read into memory first. The given server is then asked for the cache's configuration, which
 * decides the targets: every configured node of a clustered cache, otherwise that server alone.
 * One service object is reused throughout, with its ServerName switched for each node, and errors
 * are passed to the LogErrors delegate instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Common.Net;
using Alachisoft.NCache.Config.NewDom;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;

namespace Alachisoft.NCache.Tools.Common
{
    /// <summary>
    /// Receives each error of a tool operation as one line of text.
    /// </summary>
    public delegate void LogErrors(string message);

    /// <summary>
    /// Operations that several tools share.
    /// </summary>
    public class ToolOperations
    {
        /// <summary>
        /// Copies the assembly, and every file in the dependent assembly folder when one is given,
        /// to each server of the cache: every configured node of a clustered cache, else the
        /// server contacted. A port of -1 means the default port. A server with security enabled
        /// must authorize the credentials first. Each failure goes to logError, and the remaining
        /// servers are still tried.
        /// </summary>
        public static void DeployAssembly(string server, int port, string assemblyPath, string cacheName, string dependentAssemblyPath, string userId, string password, LogErrors logError)
        {
            // A null server becomes the empty string. This object is disposed once, in the outer
            // finally block.
            NCacheRPCService NCache = new NCacheRPCService(server ?? string.Empty);
            try
            {
                // Every file is read before any server is contacted, so an unreadable file ends
                // the operation through the outer catch with nothing copied. GetFiles returns the
                // files of the folder itself, not of its subfolders.
                List<string> files = new List<string> { assemblyPath };
                if (!string.IsNullOrEmpty(dependentAssemblyPath))
                {
                    files.AddRange(Directory.GetFiles(dependentAssemblyPath));
                }
                string[] fileNames = new string[files.Count];
                byte[][] assemblies = new byte[files.Count][];
                for (int i = 0; i < files.Count; i++)
                {
                    fileNames[i] = Path.GetFileName(files[i]);
                    assemblies[i] = File.ReadAllBytes(files[i]);
                }

                byte[] userIdBytes = null;
                byte[] passwordBytes = null;
                // The credentials are encrypted only when both are given; otherwise Authorize
                // later receives nulls.
                if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(password))
                {
                    userIdBytes = EncryptionUtil.Encrypt(userId);
                    passwordBytes = EncryptionUtil.Encrypt(password);
                }

                // Only -1 selects a default port: the TCP port when UseTcp is set, else the HTTP
                // port. Any other value, even 0, is used as given.
                NCache.Port = port != -1 ? port : NCache.UseTcp ? CacheConfigManager.NCacheTcpPort : CacheConfigManager.HttpPort;
                ICacheServer cacheServer = NCache.GetCacheServer(TimeSpan.FromSeconds(30), true);
                CacheServerConfig config = cacheServer.GetNewConfiguration(cacheName);
                cacheServer.Dispose();
                // A cache the first server does not know logs one error and stops here; the
                // finally block still disposes the service.
                if (config == null)
                {
                    logError("Assembly not deployed: cache '" + cacheName + "' is not registered on the given server.");
                    return;
                }

                List<string> nodes = new List<string>();
                // The comparison is exact, so any other type string, or the same one in a
                // different case, takes the single-server branch.
                if (config.CacheSettings.CacheType == "clustered-cache")
                {
                    foreach (Address address in config.CacheDeployment.Servers.GetAllConfiguredNodes())
                    {
                        nodes.Add(address.IpAddress.ToString());
                    }
                }
                else
                {
                    nodes.Add(NCache.ServerName);
                }

                foreach (string node in nodes)
                {
                    // Switching the name points the shared service at the next node, on the port
                    // chosen above.
                    NCache.ServerName = node;
                    try
                    {
                        cacheServer = NCache.GetCacheServer(TimeSpan.FromSeconds(30), true);
                        try
                        {
                            // Authorize is called only when security is enabled. A refusal is
                            // thrown so that the per-node catch logs it and the loop continues.
                            if (cacheServer.IsSecurityEnabled() && !cacheServer.Authorize(userIdBytes, passwordBytes))
                            {
                                throw new Exception("You do not have permissions to perform this operation.");
                            }
                            for (int i = 0; i < fileNames.Length; i++)
                            {
                                // If a copy fails partway, the earlier files stay on that node and
                                // the loop moves on to the next node.
                                cacheServer.CopyAssemblies(cacheName, fileNames[i], assemblies[i]);
                            }
                        }
                        finally
                        {
                            cacheServer.Dispose();
                        }
                    }
                    catch (Exception e)
                    {
                        logError("Failed to deploy assembly on '" + node + "'. " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                logError("Failed to deploy assembly. " + e.Message);
            }
            finally
            {
                NCache.Dispose();
            }
        }
    }
}
