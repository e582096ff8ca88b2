/*
 * Implements the Enable-NCacheTLS cmdlet. It turns on TLS for client-server, server-to-server and
 * bridge communication, either on the local machine or on a comma-separated list of nodes.
 * BeginProcessing creates the PowerShell output console and then calls RegisterTLS. RegisterTLS
 * validates the parameters, splits Node into servers and passes them to ApplyTLSConfiguration.
 * With no nodes the settings are applied locally through TLSRegistrationHelper; with nodes each
 * server is reached over RPC, and the names that succeed are collected for a summary line.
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
    /// Command to enable TLS settings.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Enable, "NCacheTLS")]
    public class SetTLSBase : TLSConfigurationParameters, IConfiguration
    {
        private NCacheRPCService NCache = new NCacheRPCService(string.Empty);
        private ICacheServer cacheServer;

        /// <summary>
        /// Enables TLS settings locally or on the given nodes.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                // The output console must exist before anything else runs, because validation,
                // logo printing and every error path below write through OutputProvider.
                OutputProvider = new PowerShellOutputConsole(this);
                TOOLNAME = "Enable-NCacheTLS";

                RegisterTLS();
            }
            catch (Exception e)
            {
                // Any exception that escapes RegisterTLS, including one from splitting or
                // connecting, is written here as an error line, so the cmdlet itself does not
                // throw.
                OutputProvider.WriteErrorLine(e);
            }
        }
        /// <summary>
        /// Prints the logo, then checks for a certificate name, a thumbprint and at least one of
        /// the three communication flags. It stops at the first missing item, so only one problem
        /// is reported per run.
        /// </summary>
        public bool ValidateParameters()
        {
            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);

            if (string.IsNullOrEmpty(CertificateName))
            {
                OutputProvider.WriteErrorLine("Certificate name is not provided.", Environment.NewLine);
                return false;
            }
            if (string.IsNullOrEmpty(CertificateThumbprint))
            {
                OutputProvider.WriteErrorLine("Certificate thumbprint is not provided.", Environment.NewLine);
                return false;
            }

            if (ClientServerCommunication == false && ServerToServerCommunication == false && BridgeCommunication == false)
            {
                OutputProvider.WriteErrorLine("ArgumentException: At least one communication type (ClientServerCommunication, ServerToServerCommunication, BridgeCommunication) must be specified. Please provide one or more communication types for which you want to enable TLS.");
                return false;
            }
            return true;
        }
        /// <summary>
        /// A non-empty Node switches to remote mode. A null or empty Node leaves serversList null,
        /// which ApplyTLSConfiguration treats as the signal to configure this machine.
        /// </summary>
        public void RegisterTLS()
        {
            ArrayList serversList = null;
            if (!ValidateParameters())
                return;

            if(Node != null && !Node.Equals(""))
            {
                serversList = GetServers(Node);
            }

            List<string> appliedServers = ApplyTLSConfiguration(serversList);
            // The summary appears only in remote mode and only when at least one node succeeded.
            // Local mode prints its own success message inside ApplyTLSConfiguration, and its
            // returned list is always empty.
            if(appliedServers.Count > 0 && Node != null && !Node.Equals(""))
            {
                OutputProvider.WriteLine("TLS settings enabled successfully on node(s): " + string.Join(",", appliedServers));
            }
        }

        /// <summary>
        /// Returns the servers on which the remote call completed without throwing, in the order
        /// they were given.
        /// </summary>
        private List<string> ApplyTLSConfiguration(ArrayList servers)
        {
            List<string> appliedNodes = new List<string>();
            if (servers != null)
            {
                foreach (Object server in servers)
                {
                    // Each server gets its own RPC service built from its name, and the cache
                    // server is obtained with a 30-second timeout.
                    NCacheRPCService newNCache = new NCacheRPCService(server.ToString());

                    try
                    {
                        // The mutual TLS options are strings compared case-insensitively with
                        // "true", so "True" enables them and any other value, such as "yes",
                        // disables them. The user id and password are encrypted before sending;
                        // the PFX path and password are passed as given.
                        newNCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true).ApplyTLSConfiguration(CertificateName, CertificateThumbprint, true, ClientServerCommunication, UseMutualTLSForClientToServer.ToLower() == "true" ? true : false, UseMutualTLSForServerToServer.ToLower() == "true" ? true : false,
                            ServerToServerCommunication, BridgeCommunication, EncryptionUtil.Encrypt(UserId), EncryptionUtil.Encrypt(Password), PFXPath, PFXPassword);
                    }
                    catch (Exception e)
                    {
                        // An access-denied message ends the loop with break, so no later server is
                        // attempted. Any other error is reported, and continue moves to the next
                        // server without recording this one.
                        if (e.Message.Contains("is denied"))
                        {

                            OutputProvider.WriteErrorLine("An error of type '" + e.GetType().ToString() + "' occured while trying to enable TLS settings. Please make sure that you run this command using administrative privileges.");
                            break;
                        }
                        else
                        {
                            OutputProvider.WriteErrorLine("Failed to enable TLS configuration on the node:" + server.ToString() + " due to Error:" + e.Message + "\n");
                            continue;
                        }
                    }
                    // Reached only when the remote call returned normally.
                    appliedNodes.Add(server.ToString());
                }
            }
            else
            {
                try
                {
                    // Local mode applies the same certificate and flag settings directly on this
                    // machine, without sending credentials.
                    TLSRegistrationHelper.ConfigureTLS(CertificateName, CertificateThumbprint, true, ClientServerCommunication,
                        UseMutualTLSForClientToServer.ToLower() == "true" ? true : false, UseMutualTLSForServerToServer.ToLower() == "true" ? true : false, ServerToServerCommunication, BridgeCommunication, PFXPath, PFXPassword);
                    OutputProvider.WriteLine("TLS settings enabled successfully.");
                }
                catch (Exception e)
                {
                    if (e.Message.Contains("is denied"))
                    {

                        OutputProvider.WriteErrorLine("An error of type '" + e.GetType().ToString() + "' occured while trying to enable TLS settings. Please make sure that you run this command using administrative privileges.");
                    }
                    else
                    {
                        OutputProvider.WriteErrorLine("Failed to enable TLS configuration on the node due to Error:" + e.Message + "\n");
                    }
                }
            }
            return appliedNodes;
        }

        private ArrayList GetServers(string servers)
        {
            ArrayList ServersList = new ArrayList();
            // Pieces are kept untrimmed, so "a, b" yields "a" and " b", and an empty piece between
            // two commas becomes an empty server name.
            string[] strServers = servers.Split(new[] { ',' });
            for (int i = 0; i < strServers.Length; i++)
                ServersList.Add(strServers[i]);

            return ServersList;
        }
        /// <summary>
        /// Fills this object's parameter properties from raw arguments through
        /// CommandLineArgumentParser, which takes the object by reference.
        /// </summary>
        public void InitializeCommandLinePrameters(string[] args)
        {
            object obj = this;

            CommandLineArgumentParser.CommandLineParser(ref obj, args);

        }
    }
}
