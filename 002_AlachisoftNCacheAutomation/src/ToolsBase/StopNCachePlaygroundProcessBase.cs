/*
 * Implements the Stop-NCachePlaygroundProcess cmdlet, which asks the NCache service on one or more
 * servers to stop the playground process. BeginProcessing creates the output console and calls
 * StopNCachePlaygroundProcess. That method runs ApplyParameters, which sets the servers array and
 * the port on one shared NCacheRPCService, and then StopProcess, which visits each server in turn.
 * ApplyParameters must run first, because StopProcess reads both fields it sets.
 */
using System;
using System.Management.Automation;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Runtime.Exceptions;
using Alachisoft.NCache.Tools.Common;

namespace Alachisoft.NCache.Automation.ToolsBase
{

    [Cmdlet(VerbsLifecycle.Stop, "NCachePlaygroundProcess")]
    public class StopNCachePlaygroundProcessBase : StopNCachePlaygroundProcessParameters, IConfiguration
    {
        private NCacheRPCService NCache;
        string[] servers;
        #region  IConfiguration Implementations
        private void ApplyParameters()
        {

            // A single RPC service object is reused for every server; StopProcess only changes its
            // ServerName between iterations.
            NCache = new NCacheRPCService(string.Empty);
            if (string.IsNullOrEmpty(Server))
            {
                // With no Server given, the local machine name is the only target.
                servers = new string[] { Environment.MachineName };
            }
            else
            {
                // A list such as "a,b" gives two targets, and the pieces are not trimmed.
                servers = Server.Split(new[] { ',' });
            }
            NCache.Port = Port;

            // A port of -1 means the default: the TCP port if the service uses TCP, otherwise the
            // HTTP port.
            if (NCache.Port == -1)
            {
                NCache.Port = NCache.UseTcp ? CacheConfigManager.NCacheTcpPort: CacheConfigManager.HttpPort;
            }

            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);
        }

        private void StopProcess()
        {
            string ip = string.Empty;
            ICacheServer cacheServer = null;
            try
            {
                // Each server has its own try block, so a failure on one is written as an error
                // and the loop continues with the next.
                foreach (string serverName in servers)
                {
                    try
                    {
                        NCache.ServerName = serverName;

                        // Connects with a 30-second timeout, and the cluster IP the server reports
                        // is shown in the progress message.
                        cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);
                        ip = cacheServer.GetClusterIP();
                        OutputProvider.WriteLine("Stopping NCachePlaygroundProcess on server {0}:{1} ...", ip, "8253");
                        // A false result is reported as the process already being stopped, not as
                        // a failure.
                        if (cacheServer.StopNCachePlaygroundProcess(EncryptionUtil.Encrypt(UserId), EncryptionUtil.Encrypt(Password)))
                        {
                            OutputProvider.WriteLine("NCachePlayground has been stopped successfully.\n");
                        }
                        else
                        {
                            OutputProvider.WriteErrorLine("NCachePlayground is already stopped.\n");
                        }
                    }
                    catch (Exception ex)
                    {
                        OutputProvider.WriteErrorLine("Error : {0}", ex.Message);
                    }
                    finally
                    {
                        // The per-server connection is disposed after each attempt, whether the
                        // stop succeeded or threw.
                        cacheServer?.Dispose();
                    }



                }
            }
            catch (ManagementException e)
            {
                OutputProvider.WriteErrorLine(e.ToString());
            }
            catch (Exception e)
            {
                OutputProvider.WriteErrorLine("Error : {0}", e.Message);
                OutputProvider.WriteErrorLine(e.ToString());
            }
            finally
            {
                // The shared RPC service is disposed once, after all servers have been tried.
                NCache.Dispose();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs parameter setup and then the stop loop; any exception goes up to BeginProcessing,
        /// which writes it out.
        /// </summary>
        public void StopNCachePlaygroundProcess()
        {
           
            try
            {
                ApplyParameters();
                StopProcess();
            }
            catch
            {
                throw;
            }

        }
        /// <summary>
        /// Stops the NCache playground process on the given servers.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                OutputProvider = new PowerShellOutputConsole(this);
                TOOLNAME = "Stop-NCachePlaygroundProcess";
                StopNCachePlaygroundProcess();
            }
            catch (Exception e)
            {
                OutputProvider.WriteErrorLine(e);
            }
        }

        /// <summary>
        /// Fills this object's parameter properties from raw arguments through
        /// CommandLineArgumentParser.
        /// </summary>
        public void InitializeCommandLinePrameters(string[] args)
        {
            object obj = this;

            CommandLineArgumentParser.CommandLineParser(ref obj, args);
        }

        public bool ValidateParameters()
        {

            return false;
        }

        #endregion
    }
}
