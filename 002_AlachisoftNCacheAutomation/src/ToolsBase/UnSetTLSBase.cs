/*
 * Implements Disable-NCacheTLS, which removes TLS settings from the local machine or from each
 * node in a comma-separated Node list. BeginProcessing creates the output console and calls
 * UnRegisterTLS. UnRegisterTLS splits Node into servers and passes them, or null when Node is
 * empty, to RemoveTLSConfiguration. Remote nodes are handled over RPC with encrypted credentials,
 * and the ones that succeed are listed at the end; the local case calls TLSRegistrationHelper
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Management.Util;
using Alachisoft.NCache.Tools.Common;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    // Verbs for this commandlet is adapted from
    // http://msdn.microsoft.com/en-us/library/ms714428(VS.85).aspx
    /// <summary>
    /// Command to disable TLS settings.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Disable, "NCacheTLS")]
    public class UnSetTLSBase : TLSConfigurationParameterBase, IConfiguration
    {
        private NCacheRPCService NCache = new NCacheRPCService(string.Empty);
        private ICacheServer cacheServer;

        /// <summary>
        /// Disables TLS settings locally or on the given nodes.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                OutputProvider = new PowerShellOutputConsole(this);
                TOOLNAME = "Disable-NCacheTLS";

                UnRegisterTLS();
            }
            catch (Exception e)
            {
                OutputProvider.WriteErrorLine(e);
            }
        }
        /// <summary>
        /// There are no required parameters to check, so this only prints the logo and returns
        /// true.
        /// </summary>
        public bool ValidateParameters()
        {
            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);
            return true;
        }
        public void UnRegisterTLS()
        {
            ArrayList serversList = null;
            if (!ValidateParameters())
                return;

            // A null or empty Node leaves serversList null, which selects local removal.
            if (Node != null && !Node.Equals(""))
            {
                serversList = GetServers(Node);
            }

            List<string> removedNodes = RemoveTLSConfiguration(serversList);
            // The node summary appears only in remote mode when at least one node succeeded.
            if(removedNodes.Count > 0 && Node != null && !Node.Equals(""))
            {
                OutputProvider.WriteLine("TLS settings disabled successfully from node(s): " + string.Join(",", removedNodes));
            }
        }

        private List<string> RemoveTLSConfiguration(ArrayList servers)
        {
            List<string> removedNodes = new List<string>();
            if (servers != null)
            {
                // Each server's RPC service is disposed at the end of its iteration by the using
                // declaration, including when the iteration ends through continue or break.
                foreach (Object server in servers)
                {
                    using NCacheRPCService newNCache = new NCacheRPCService(server.ToString());

                    try
                    {
                        // The connection is opened with a 30-second timeout and disposed right
                        // after the unregister call, whether that call succeeds or throws.
                        using (ICacheServer cacheServer = newNCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true))
                        {
                            cacheServer.UnRegisterTLS(EncryptionUtil.Encrypt(UserId), EncryptionUtil.Encrypt(Password));
                        }
                    }
                    catch (Exception e)
                    {
                        // An access-denied message ends the loop, so no later server is attempted.
                        // Any other error is reported, and the next server is tried without
                        // recording this one.
                        if (e.Message.Contains("is denied"))
                        {

                            OutputProvider.WriteErrorLine("An error of type '" + e.GetType().ToString() + "' occured while trying to disable TLS settings. Please make sure that you run this command using administrative privileges.");
                            break;
                        }
                        else
                        {
                            OutputProvider.WriteErrorLine("Failed to disable TLS configuration on the node due to Error:" + server.ToString() + " due to Error:" + e.Message + "\n");
                            continue;
                        }
                    }
                    // Only servers whose call returned normally are counted as disabled.
                    removedNodes.Add(server.ToString());
                }


            }
            else
            {
                try
                {
                    // Local removal sends no credentials and leaves the returned list empty, so
                    // the caller prints no node summary.
                    TLSRegistrationHelper.UnRegisterTLS();
                    OutputProvider.WriteLine("TLS settings disabled successfully.");
                }
                catch (Exception e)
                {
                    if (e.Message.Contains("is denied"))
                    {

                        OutputProvider.WriteErrorLine("An error of type '" + e.GetType().ToString() + "' occured while trying to disable TLS settings. Please make sure that you run this command using administrative privileges.");
                    }
                    else
                    {
                        OutputProvider.WriteErrorLine("Failed to disable TLS configuration on the node due to Error:" + e.Message + "\n");
                    }
                }
            }
            return removedNodes;

        }

        private ArrayList GetServers(string servers)
        {
            ArrayList ServersList = new ArrayList();
            // Pieces are kept untrimmed, so a space after a comma stays part of the next server
            // name.
            string[] strServers = servers.Split(new[] { ',' });
            for (int i = 0; i < strServers.Length; i++)
                ServersList.Add(strServers[i]);

            return ServersList;
        }

        public void InitializeCommandLinePrameters(string[] args)
        {
            object obj = this;

            CommandLineArgumentParser.CommandLineParser(ref obj, args);

        }
    }
}
