/*
 * Implements Set-CacheConfiguration, which changes one stored setting of a cache and registers the
 * updated configuration on its servers. AutoStart is the only setting that validation accepts.
 * UpdateSetting encrypts the credentials, validates, connects to the first listed server or the
 * default one, and reads the cache configuration. A local cache is updated on that server alone.
 * Any other topology is updated on every configured node, each time over a fresh connection and
 * using that node's own configuration.
 */
using System;
using System.Management.Automation;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Config.NewDom;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Runtime.Exceptions;
using Alachisoft.NCache.Tools.Common;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    // Verbs for this commandlet is adapted from 
    // http://msdn.microsoft.com/en-us/library/ms714428(VS.85).aspx
    /// <summary>
    /// Command to update cache setting.
    /// This command modifies the changes permanently in the cache configurations.
    /// To apply permanent changes in the cache configuration Stop and Start the Cache.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "CacheConfiguration")]
    public class UpdateCacheSettings : UpdateCacheSettingsParameter, IConfiguration
    {
        /// <summary>
        /// Updates the given setting of the cache.
        /// </summary>
        protected override void BeginProcessing()
        {
            // Setup and the update run inside one try block, so any exception that UpdateSetting
            // does not catch itself is written as an error line.
            try
            {
                OutputProvider = new PowerShellOutputConsole(this);
                TOOLNAME = "Set-CacheConfiguration";

                UpdateSetting();
            }
            catch (Exception e)
            {
                OutputProvider.WriteErrorLine(e);
            }

        }


        /// <summary>
        /// Checks, in order, the cache name, the setting name, the value, that the value fits the
        /// setting, and that each comma-separated server is a valid IP. The first failure writes a
        /// message and returns false. Unexpected exceptions are reported as a parameter format
        /// problem, and the logo is printed only after all checks pass.
        /// </summary>
        public bool ValidateParameters()
        {
            try
            {
                if (string.IsNullOrEmpty(CacheName))
                {
                    OutputProvider.WriteErrorLine("Error: CacheName not specified");
                    return false;
                }
                if (Name == null)
                {
                    OutputProvider.WriteErrorLine("Error: ParameterName not specified");
                    return false;
                }
                if ((Value == null))
                {
                    OutputProvider.WriteErrorLine("Error: ParameterValue not specified");
                    return false;
                }
                if (Name != null && Value != null)
                {
                    switch (Name)
                    {
                        // AutoStart needs a value that Convert.ToBoolean accepts, such as "true"
                        // or "False"; "yes" or "1" throws and is reported as an incorrect value.
                        case CacheSettingsParam.AutoStart:
                        try
                        {
                          System.Convert.ToBoolean(Value);
                        }
                        catch
                        {
                            OutputProvider.WriteErrorLine("Error: Incorrect value");
                            return false;
                        }
                        break;
                        // Every other setting name is rejected here, so UpdateCacheAutoStart is
                        // the only update path that can be reached.
                        default:
                        OutputProvider.WriteErrorLine("\nError: Specified setting  does not exist in this tool");
                        return false;
                    }
                }
                if (!string.IsNullOrEmpty(Server))
                {
                    string[] serverList = Server.Split(new[] { ',' });
                    for (int i = 0; i < serverList.Length; i++)
                    {
                        if (!ToolsUtil.IsValidIP(serverList[i]))
                        {
                            OutputProvider.WriteErrorLine("Error: Invalid Server IP. {0}", serverList[i]);
                            return false;
                        }
                    }
                }

              
                

            }
            catch (Exception ex)
            {
                OutputProvider.WriteLine("Exception occured while parsing input parameters. Please verify all given parameters are in correct format.");
                OutputProvider.WriteLine(ex.Message);
                return false;
            }
            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);


            return true;
        }



        public void UpdateSetting()
        {
            string server = null;
            try
            {
                byte[] userId = null;
                byte[] paswd = null;

                // Credentials are encrypted only when both differ from the empty string; otherwise
                // null is passed on to RegisterCache.
                if (UserId != string.Empty && Password != string.Empty)
                {
                    userId = EncryptionUtil.Encrypt(UserId);
                    paswd = EncryptionUtil.Encrypt(Password);
                }
                NCacheRPCService NCache = new NCacheRPCService(string.Empty);

                if (!ValidateParameters())
                    return;
                //This is added for Support DMC
                if (!string.IsNullOrEmpty(Server))
                {
                    string[] serverList = Server.Split(new[] { ',' });

                    // Only the first listed server is contacted to read the configuration; for
                    // clustered caches the other nodes come from the configuration itself. server
                    // is kept so that error messages can name it.
                    server = NCache.ServerName = serverList[0];
                }
                ICacheServer cacheServer = null;
                try
                {
                    cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);
                }
                catch (Exception ex)
                {
                    // A connection failure reports the inner exception's message when there is
                    // one, and ends the command without the generic failure text.
                    OutputProvider.WriteErrorLine((ex.InnerException ?? ex).Message);
                    return;
                }
                CacheServerConfig config = cacheServer.GetNewConfiguration(CacheName);

                if (config == null)
                {
                    OutputProvider.WriteErrorLine("Error: Specified cache  does not exist.");
                    return;
                }

                // Topology decides the scope: a local cache is updated only on the server that was
                // contacted.
                if (config.CacheSettings.CacheTopology.Topology.Equals("local-cache", StringComparison.OrdinalIgnoreCase))
                {
                    UpdateCacheAutoStart(config, cacheServer, userId, paswd);
                    server = NCache.ServerName;
                }
                else
                {
                    // Each configured node is visited in turn. The previous connection is disposed
                    // before the next is opened, and the configuration is reread from each node so
                    // that node's own copy is changed and registered. server follows the current
                    // node, so a failure names it.
                    foreach (Alachisoft.NCache.Common.Net.Address address in config.CacheDeployment.Servers.GetAllConfiguredNodes())
                    {
                        server = address.IpAddress.ToString();
                        NCache.ServerName = server;
                        cacheServer.Dispose();
                        cacheServer = NCache.GetCacheServer(new TimeSpan(0, 0, 0, 30), true);
                        config = cacheServer.GetNewConfiguration(CacheName);
                        UpdateCacheAutoStart(config, cacheServer, userId, paswd);
                    }
                }
                cacheServer.Dispose();
                NCache.Dispose();
                // The value is shown upper-cased, so "true" is reported as TRUE.
                OutputProvider.WriteLine("Successfully Updated {0} to {1}\n", Name, Value.ToUpper());
            }
            catch (SecurityException sEx)
            {
                // Names the server being processed when the permission failure occurred.
                OutputProvider.WriteErrorLine("SecurityException: You do not have permissions to perform this operation on: " + server);
            }
            catch (Exception e)
            {
                OutputProvider.WriteErrorLine("Failed to update cache configuration on '{0}'. ", server);
                OutputProvider.WriteErrorLine("Error Detail: '{0}'. ", e.Message);
            }
        }

        /// <summary>
        /// Update Cache AutoStart Setting
        /// </summary>
        /// <param name="config"></param>
        /// <param name="cacheServer"></param>
        protected void UpdateCacheAutoStart(CacheServerConfig config, ICacheServer cacheServer,byte[] userId =null,byte[] paswd =null)
        {

            config.CacheSettings.AutoStartCacheOnServiceStartup = System.Convert.ToBoolean(Value);
            cacheServer.RegisterCache(config.Name, config, "", true, userId, paswd, false, null);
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
    }
}
