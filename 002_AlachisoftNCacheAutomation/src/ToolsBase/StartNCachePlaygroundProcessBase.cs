/*
 * Starts the NCache playground process on one or more servers. ApplyParameters must run first. It
 * creates the RPC client, splits Server by commas or falls back to this machine's name, and
 * settles the port. StartProcess then connects to each server in turn and asks it to start the
 * process with the encrypted UserId and Password. A failure on one server is reported, and the
 * loop moves on.
 */
using System;

using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Common;
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Tools.Common;
using Alachisoft.NCache.Automation.ToolsParametersBase;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    [Cmdlet(VerbsLifecycle.Start, "NCachePlaygroundProcess")]
    public class StartNCachePlaygroundProcessBase : StartNCachePlaygroundProcessParameters ,IConfiguration
    {
        NCacheRPCService NCache;
        string[] servers;
        private void ApplyParameters()
        {
            this.NCache = new NCacheRPCService("");
            if (string.IsNullOrEmpty(this.Server))
            {
                servers = new string[1];
                servers[0] = Environment.MachineName;
            }
            else
            {
                // Names are not trimmed, so "a, b" connects to "a" and " b".
                this.servers = this.Server.Split(new char[1] { ',' });
            }
            this.NCache.Port = this.Port;
            // -1 means no port was given; the default TCP or HTTP port is then chosen by UseTcp.
            if (this.NCache.Port == -1)
            {
                this.NCache.Port = this.NCache.UseTcp ? CacheConfigManager.NCacheTcpPort : CacheConfigManager.HttpPort;
            }
            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);
        }

        private void StartProcess()
        {
            string serverIP = string.Empty;
            ICacheServer cacheServer = null;
            try
            {
                foreach (string server in servers)
                {
                    try
                    {
                        this.NCache.ServerName = server;
                        cacheServer = this.NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);
                        serverIP = cacheServer.GetClusterIP();

                        // The address shown is the server's cluster IP. The port shown is fixed
                        // text, not this.Port.
                        OutputProvider.WriteLine("Starting NCachePlaygroundProcess on server {0}:{1} ...", serverIP, "8253");
                        cacheServer.StartNCachePlaygroundProcess(EncryptionUtil.Encrypt(this.UserId), EncryptionUtil.Encrypt(this.Password));

                        OutputProvider.WriteLine("NCachePlayground has been started successfully.\n");
                    }
                    catch (Exception e)
                    {
                        OutputProvider.WriteErrorLine("Error : {0}", e.Message);
                    }
                    finally
                    {
                        // Each server's connection is released after its attempt, whether it
                        // succeeded or not.
                        if (cacheServer != null)
                        {
                            cacheServer.Dispose();
                        }
                    }
                }
            }
            catch (Alachisoft.NCache.Runtime.Exceptions.ManagementException ex)
            {
                OutputProvider.WriteErrorLine(ex.ToString());
            }
            catch (Exception e)
            {
                OutputProvider.WriteErrorLine("Error : {0}", e.Message);
                OutputProvider.WriteErrorLine(e.ToString());
            }
            finally
            {
                // The shared client is disposed once every server has been tried; ApplyParameters
                // creates a new one on the next run.
                this.NCache.Dispose();
            }
        }

        public void StartNCachePlaygroundProcess()
        {
            try
            {               
                this.ApplyParameters();
                this.StartProcess();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// PowerShell entry point. It binds output to this cmdlet, runs ApplyParameters and
        /// StartProcess, and writes any escaping exception as an error.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                OutputProvider = new PowerShellOutputConsole(this);
                TOOLNAME = "Start-NCachePlaygroundProcess";
                this.StartNCachePlaygroundProcess();
            }
            catch (Exception ex)
            {
                OutputProvider.WriteErrorLine(ex);
            }
        }

        public void InitializeCommandLinePrameters(string[] args)
        {
            object obj = this;
            CommandLineArgumentParser.CommandLineParser( ref obj, args);
        }

        public bool ValidateParameters()
        {
            return false;
        }     
    }


}
