/*
 * Registers a startup cache loader in a stopped cache's configuration and writes that
 * configuration back to the cache's server or, for a clustered cache, to each configured node.
 * AddStartupLoader drives the whole flow: it validates parameters, connects to the NCache service,
 * extracts the loader class's assembly details, fills the CacheLoader section, raises the config
 * version and re-registers the cache, then deploys the assembly unless NoDeploy is set. GetParams
 * and GetProviderParams turn the '$'-separated parameter string into Parameter entries. As a
 * cmdlet, all work runs in BeginProcessing; command-line use goes through
 * InitializeCommandLinePrameters, which assigns the static console used for deployment errors.
 */
using System;
using System.Management.Automation;
using System.IO;
using System.Collections;
using Alachisoft.NCache.Config.Dom;
using Alachisoft.NCache.Management;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Common.Net;
using Alachisoft.NCache.Management.ServiceControl;
using Alachisoft.NCache.Tools.Common;

using Alachisoft.NCache.Common.AssemblyBrowser;
using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    [Cmdlet(VerbsCommon.Add, "StartupLoader")]
    public class AddStartupLoaderBase : AddStartupLoaderParameters, IConfiguration
    {
        /// <summary>
        /// Connection settings for the NCache service. AddStartupLoader overwrites its Port and
        /// ServerName, and for clustered caches repoints ServerName at each node in turn; it is
        /// disposed in AddStartupLoader's finally block.
        /// </summary>
        private NCacheRPCService NCache = new NCacheRPCService("");
        private ToolOperations toolOp = new ToolOperations();
        /// <summary>
        /// Error callback handed to DeployAssembly. It goes through the static PrintMessage, so
        /// logProvider must be assigned before deployment runs.
        /// </summary>
        private LogErrors logErr = new LogErrors(PrintMessage);
        /// <summary>
        /// Static, so it is shared by every instance; whichever of BeginProcessing or
        /// InitializeCommandLinePrameters ran last decides where deployment errors are written.
        /// </summary>
        private static IOutputConsole logProvider;

        /// <summary>
        /// Set by ExtractAssembly. When true, the loader is recorded by file name in both provider
        /// fields instead of by the .NET assembly's full name.
        /// </summary>
        private bool _isJava = false;
        private string _implementationName = null;

        private static void PrintMessage(string msg)
        {
            logProvider.WriteErrorLine(msg);
        }

        public bool ValidateParameters()
        {
            if (string.IsNullOrEmpty(this.CacheName))
            {
                this.OutputProvider.WriteErrorLine("Error: Cache name not specified.");
                return false;
            }
            if (string.IsNullOrEmpty(this.Class))
            {
                this.OutputProvider.WriteErrorLine("Error: Class name not specified.");
                return false;
            }
            if (string.IsNullOrEmpty(this.AssemblyPath))
            {
                this.OutputProvider.WriteErrorLine("Error: Assembly path not specified.");
                return false;
            }
            // The range check is inclusive: 1 and 3600 pass, while 0 and 3601 fail. The logo
            // prints only after every check has passed.
            if (RefreshInterval < 1 || RefreshInterval > 3600)
            {
                this.OutputProvider.WriteErrorLine("Error: Invalid Refresh Interval sepecified. Refresh Interval must be in the range of [1-3600].");
                return false;
            }

            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);
            return true;
        }

        /// <summary>
        /// Parses parameter passed by user and create a hashtable containing all string key value pairs
        /// raises exception if structure of parameter is incorrect
        /// </summary>
        /// <returns></returns>
        private Hashtable GetParams(string param)
        {
            Hashtable providerParams = new Hashtable();
            string[] pairs = param.Split(new char[] { '$' });
            foreach (string pair in pairs)
            {
                // The limit of 2 keeps any further '=' in the value, so "conn=a=b" gives key
                // "conn" and value "a=b". A pair with no '=' yields one element, and reading index
                // 1 then throws IndexOutOfRangeException.
                string[] strProviderParams = pair.Split(new char[] { '=' }, 2);

                // Hashtable.Add throws ArgumentException on a repeated key, so "a=1$a=2" fails
                // instead of keeping one of the values.
                providerParams.Add(strProviderParams[0], strProviderParams[1]);
            }
            return providerParams;
        }

        /// <summary>
        /// Turns a comma-separated hint list into lower-cased LoaderTag entries, one per element.
        /// If any element has a character that IsUnicode rejects, the whole call throws. An empty
        /// input gives one tag with an empty name, because Split returns a single empty element and
        /// IsUnicode accepts it.
        /// </summary>
        private LoaderTag[] GetTagParams(string param)
        {
      
            string[] tagHints = param.Split(new char[] { ',' });
            if (tagHints == null || tagHints.Length == 0)
            {
                return null;
            }
            LoaderTag[] tags = new LoaderTag[tagHints.Length];
            for (int i = 0; i < tagHints.Length; i++)
            {
                if (IsUnicode(tagHints[i].ToLower()))
                {
                    tags[i] = new LoaderTag();
                    tags[i].Name = tagHints[i].ToLower();
                }
                else
                {
                    throw new Exception("Only unicode strings are allowed as hints");
                }
            }
            return tags;
        }

        /// <summary>
        /// Accepts only ASCII letters, digits, '-', ':' and '_'. Any other character, including
        /// space, '.' and every code point above 'z', returns false. For example, "region-1"
        /// passes, while "region 1" fails on the space (32). An empty string passes because the
        /// loop body never runs.
        /// </summary>
        private bool IsUnicode(string input)
        {
            try
            {
                int character = 0;
                foreach (char ch in input.ToCharArray())
                {
                    character = ch;
                    // Each clause rejects one gap: below '0' except '-' (45), between '9' and 'A'
                    // except ':' (58), between 'Z' and 'a' except '_' (95), and everything past
                    // 'z' (122).
                    if ((character < 48 && character != 45)
                        || (character > 57 && character < 65 && character != 58)
                        || (character > 90 && character < 97 && character != 95)
                        || character > 122
                        )
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
            
            return true;
        }

         #region Parameters and ParameterLimits enum classes
        /// <summary>
        /// Converts parsed key/value pairs into Parameter objects in Hashtable enumeration order,
        /// which need not match the order the user typed. A key or value equal to
        /// "distribution-hint" or "hint" aborts the whole conversion with an exception.
        /// </summary>
        private Parameter[] GetProviderParams( Hashtable pParams)
        {
            Parameter[] returnParams = new Parameter[pParams.Count];
            IDictionaryEnumerator iEnum = pParams.GetEnumerator();
            int i = 0;
            while (iEnum.MoveNext())
            {
                returnParams[i] = new Parameter();
                returnParams[i].Name = (string)iEnum.Key;
                returnParams[i].ParamValue = (string)iEnum.Value;
                if (returnParams[i].Name.Equals("distribution-hint") || returnParams[i].Name.Equals("hint") ||
                    returnParams[i].ParamValue.Equals("distribution-hint") || returnParams[i].ParamValue.Equals("hint"))
                {
                    throw new Exception("These are reserved keywords, you can not set them as parameter.");
                }
                     i++;
            }
           
            return returnParams;
        }
        #endregion
        
        public void AddStartupLoader()
        {
            // Starts true and is cleared on failure paths. The finally block reads it to choose
            // the closing line, so the early return on invalid parameters still ends with the
            // failure message.
            bool isSuccessful = true;
            AssemblyDef assemblyDetails = null;
            string failedNodes = string.Empty;

            try
            {
                if (!ValidateParameters())
                {
                    isSuccessful = false;
                    return;
                }

                // A port of -1 means none was given, so the default TCP or HTTP port is chosen by
                // UseTcp. An explicit port is applied a few lines below instead.
                if (this.Port == -1)
                    NCache.Port = this.NCache.UseTcp ? CacheConfigManager.NCacheTcpPort : CacheConfigManager.HttpPort;

                if (this.Server != null && this.Server != string.Empty)
                {
                    NCache.ServerName = Server;
                }

                if (this.Port != -1)
                    NCache.Port = this.Port;

                ICacheServer cacheServer = null;
                try
                {
                    // Waits up to 30 seconds. Any failure is reported as an unreachable service
                    // and ends the command before any configuration is read.
                    cacheServer = NCache.GetCacheServer(TimeSpan.FromSeconds(30), true);
                }
                catch (Exception)
                {
                    OutputProvider.WriteErrorLine("Error: NCache service could not be contacted on server.");
                    isSuccessful = false;
                    return;
                }
                ToolsUtil.VerifyClusterConfigurations(cacheServer.GetNewConfiguration(CacheName), CacheName);

                if (cacheServer != null)
                {

                    // The configuration is only changed while the cache is stopped. This exception
                    // reaches the outer catch, which prints it and marks failure.
                    if (cacheServer.IsRunning(CacheName) == true)
                    {

                        throw new Exception(CacheName + " is Running on " + cacheServer.GetClusterIP() + "\nStop the cache first and try again.");
                    }

                    Config.NewDom.CacheServerConfig config = cacheServer.GetNewConfiguration(CacheName);
                    if (config == null)
                    {
                        isSuccessful = false;
                        throw new Exception("Specified cache is not registered on the given server.");
                    }

                    try
                    {
                        // Fills _isJava and assemblyDetails for use below. Any failure ends the
                        // command before the configuration is touched.
                        ToolsUtil.ExtractAssembly(AssemblyPath, false, false, true, false, Class, ref _isJava, ref assemblyDetails);
                    }
                    catch (Exception ex)
                    {
                        isSuccessful = false;
                        OutputProvider.WriteErrorLine(ex.Message);
                        return;
                    }

                    // Only an exact, case-sensitive match on the class name blocks the command. A
                    // loader with a different class has its existing settings overwritten in place
                    // below.
                    if (config.CacheSettings.CacheLoader != null && Class.Equals(config.CacheSettings.CacheLoader.Provider.ClassName))
                    {
                        isSuccessful = false;
                        throw new Exception("Startup Loader with the same class is already registered.");
                    }

                    // A cache without a loader gets a new loader section and provider, so the
                    // assignments below have objects to write to.
                    if (config.CacheSettings.CacheLoader == null)
                    {
                        config.CacheSettings.CacheLoader = new Config.Dom.CacheLoader();
                        config.CacheSettings.CacheLoader.Provider = new ProviderAssembly();
                    }

                    config.CacheSettings.CacheLoader.Enabled = true;
                    config.CacheSettings.CacheLoader.Retries = this.Retries;
                    config.CacheSettings.CacheLoader.RetryInterval = this.RetryInterval;
                    config.CacheSettings.CacheLoader.RefresherInterval = this.RefreshInterval;
                    config.CacheSettings.CacheLoader.RefreshOnEvent = this.PollForDatasetsToRefresh;
                    config.CacheSettings.CacheLoader.Provider.ClassName = Class;

                    // Java loaders are identified by file name in both fields. .NET loaders record
                    // the assembly's full name, taken from assemblyDetails, as AssemblyName.
                    if (_isJava)
                    {
                        config.CacheSettings.CacheLoader.Provider.AssemblyName = Path.GetFileName(AssemblyPath);
                        config.CacheSettings.CacheLoader.Provider.FullProviderName = Path.GetFileName(AssemblyPath);
                    }
                    else
                    {
                        config.CacheSettings.CacheLoader.Provider.AssemblyName = assemblyDetails.FullName;
                        config.CacheSettings.CacheLoader.Provider.FullProviderName = Path.GetFileName(AssemblyPath);
                    }


                    // Parameters are only replaced when a string was given. Otherwise an existing
                    // loader keeps the parameters it already had.
                    if (this.Parameters != null && this.Parameters != string.Empty)
                    {
                        config.CacheSettings.CacheLoader.Parameters = GetProviderParams(GetParams(this.Parameters));
                    }

                    byte[] userIdBytes = null;
                    byte[] passwBytes = null;
                    // Credentials are encrypted only when both user id and password are non-empty.
                    // Otherwise null arrays are passed to RegisterCache.
                    if (UserId != string.Empty && Password != string.Empty)
                    {
                        userIdBytes = EncryptionUtil.Encrypt(UserId);
                        passwBytes = EncryptionUtil.Encrypt(Password);
                    }

                    // The version is raised once, before any node is written, so every node
                    // receives the same incremented version.
                    config.ConfigVersion += 1;

                    if (config.CacheSettings.CacheType == "clustered-cache")
                    {
                        // Each node gets its own connection, so the first server's is released. A
                        // failure on one node is printed and recorded, and the loop moves on to the
                        // next node.
                        cacheServer.Dispose();
                        foreach (Address address in config.CacheDeployment.Servers.GetAllConfiguredNodes())
                        {
                            NCache.ServerName = address.IpAddress.ToString();
                            try
                            {
                                cacheServer = NCache.GetCacheServer(TimeSpan.FromSeconds(30), true);
                            
                                // A cache that is still running on this node counts as this node's
                                // failure and does not stop the remaining nodes.
                                if (cacheServer.IsRunning(CacheName) == true)
                                {
                                    isSuccessful = false;
                                    throw new Exception(CacheName + " is Running on " + NCache.ServerName + "\nStop the cache first and try again.");
                                }

                                OutputProvider.WriteLine("Adding Startup Loader to cache '{0}' on server '{1}:{2}'.",
                                CacheName, NCache.ServerName, NCache.Port);

                                cacheServer.RegisterCache(CacheName, config, "", true, userIdBytes, passwBytes, false, null);
                            }
                            catch (Exception e)
                            {
                                isSuccessful = false;
                                OutputProvider.WriteErrorLine("Failed to Add Startup Loader on '{0}'. ", NCache.ServerName);
                                OutputProvider.WriteErrorLine("Error Detail: '{0}'. ", e.Message);
                                failedNodes = failedNodes + "/n" + address.IpAddress.ToString();

                            }
                            finally
                            {
                                // Runs whether or not registration succeeded, releasing this
                                // node's connection before the next node is contacted.
                                cacheServer.Dispose();
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            OutputProvider.WriteLine("Adding Startup Loader to cache '{0}' on server '{1}:{2}'.",
                            CacheName, cacheServer.GetClusterIP() , NCache.Port);

                            cacheServer.RegisterCache(CacheName, config, "", true, userIdBytes, passwBytes, false, null);
                        }
                        catch (Exception e)
                        {
                            isSuccessful = false;
                            OutputProvider.WriteErrorLine("Failed to Add Startup Loader on '{0}'. ", cacheServer.GetClusterIP());
                            OutputProvider.WriteErrorLine("Error Detail: '{0}'. ", e.Message);
                        }
                        finally
                        {
                            cacheServer.Dispose();
                        }
                    }

                    // Deployment runs even after node failures and uses the user-supplied Server
                    // and Port values as given, not the node addresses. Its errors are reported
                    // through logErr.
                    if (!NoDeploy)
                    {
                        Alachisoft.NCache.Tools.Common.ToolOperations.DeployAssembly(Server, Port, AssemblyPath, CacheName, DependentAssemblyPath, UserId, Password, logErr);
                    }


                }
                return;
            }
            catch (Exception e)
            {
                isSuccessful = false;
                OutputProvider.WriteErrorLine("Error: {0}", e.Message);
            }
            finally
            {
                // IsUsage suppresses only the success line. A failure still prints its message.
                if (isSuccessful && !IsUsage)
                {
                    OutputProvider.WriteLine("\nStartup Loader successfully configured.");
                }
                if (!isSuccessful)
                {
                    OutputProvider.WriteErrorLine("\nUnable to configure Startup Loader.");
                }
                NCache.Dispose();
            }
        }

        public void InitializeCommandLinePrameters(string[] args)
        {
            object arglist = this;
            // The parser fills this object's parameter properties from args through the ref
            // argument.
            Alachisoft.NCache.Tools.Common.CommandLineArgumentParser.CommandLineParser(ref arglist, args);
            logProvider = new CommandLineOutputConsole();
        }

        #region CmdLet Overrides
        /// <summary>
        /// All work runs here, which is why ProcessRecord is empty and the command runs once per
        /// invocation. Anything that escapes AddStartupLoader is printed instead of being rethrown.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                this.OutputProvider = new PowerShellOutputConsole(this);
                logProvider = new PowerShellOutputConsole(this);
                TOOLNAME = "Add-StartupLoader";
                AddStartupLoader();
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
