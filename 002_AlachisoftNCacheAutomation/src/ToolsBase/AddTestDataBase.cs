/*
 * Fills a cache with dummy items through the client API and reports the start and end times and
 * the item counts before and after. The public AddTestData checks the cache name, an optional
 * comma-separated server IP list and the expiration, then passes the parameters to the private
 * overload. That overload connects, inserts itemCount byte arrays under keys "0", "1" and so on,
 * and disposes the client. The cmdlet runs all of this in BeginProcessing.
 */
using System;
using System.Management.Automation;

using ncache = Alachisoft.NCache.Web.Caching;

using Alachisoft.NCache.Runtime;

using Alachisoft.NCache.Automation.ToolsParametersBase;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Web.Caching;

namespace Alachisoft.NCache.Automation.ToolsBase
{
    [Cmdlet(VerbsCommon.Add, "TestData")]
    public class AddTestDataBase : AddtestDataParameters, IConfiguration
    {
        public bool ValidateParameters()
        {
            if (string.IsNullOrEmpty(this.CacheName))
            {
                this.OutputProvider.WriteErrorLine("Error: Cache name not specified.");
                return false;
            }
            if (!string.IsNullOrEmpty(this.Server))
            {
                // Every comma-separated entry must pass the IP check. The first bad entry ends
                // validation and is named in the error.
                string[] servers = Server.Split(new char[]{','});
                for (int i = 0; i < servers.Length; i++)
                {
                    if (!ToolsUtil.IsValidIP(servers[i]))
                    {
                        this.OutputProvider.WriteErrorLine("Error: Invalid Server IP. {0}", servers[i]);
                        return false;
                    }
                }
            }
            // The value is used with AddSeconds below, so each item lives at least 15 seconds
            // after it is inserted.
            if (this.AbsoluteExpiration < 15)
            {
                this.OutputProvider.WriteErrorLine("Error: Absolute expiration cannot be less than 15.");
                return false;
            }
            ToolsUtil.PrintLogo(OutputProvider, printLogo, TOOLNAME);
            return true;
        }


        /// <summary>
        /// Adds test data to the cache to test the persistence option
        /// </summary>
        /// <param name="cacheId">Cache where to add test data</param>
        /// <param name="server">Server containing cache</param>
        /// <param name="itemCount">Number of items to be added</param>
        /// <param name="dataSize">Size of the actual data used</param>
        /// <param name="absoluteExpiration">Absolute expiration of each item in seconds</param>
        /// <param name="userId">userId(if cache is secured)</param>
        /// <param name="password">password(if cache is secured)</param>
        private void AddTestData(string cacheId, string server, long itemCount, long dataSize, double absoluteExpiration, string userId, string password)
        {
            Alachisoft.NCache.Web.Caching.Cache cache = null;
            try
            {
                CacheInitParams initParam = new CacheInitParams();

                // Credentials are attached only when both user id and password are non-empty.
                if ((!string.IsNullOrEmpty(userId)) && (!string.IsNullOrEmpty(password)))
                {
                    initParam.PrimaryUserCredentials = new Alachisoft.NCache.Web.Security.SecurityParams(userId, password);
                }

                initParam = ToolsUtil.AddServersInCacheInitParams(server, initParam);

                cache = Alachisoft.NCache.Web.Caching.NCache.InitializeCache(cacheId, initParam);
                long count = cache.Count;

                this.OutputProvider.WriteLine("Adding " + itemCount.ToString() + " items. Size " + dataSize.ToString() + " bytes. \nDefault Expiration: 300 seconds, unless otherwise specified.");

                DateTime start = DateTime.Now;
                // One zero-filled buffer of dataSize bytes is reused as the value for every item.
                // A negative size throws here, and the outer catch reports it.
                byte[] items = new byte[dataSize];

                for (long i = 0; i < itemCount; i++)
                {
                    try
                    {
                        // Keys are the loop index as text, so ItemCount 3 writes "0", "1" and "2".
                        // Each item's expiry is computed at its own insert time,
                        // absoluteExpiration seconds ahead, with no sliding expiration.
                        cache.Insert(i.ToString(), items, null, DateTime.Now.AddSeconds(absoluteExpiration), ncache.Cache.NoSlidingExpiration, CacheItemPriority.Default);
                    }
                    catch (Exception e)
                    {
                        this.OutputProvider.WriteErrorLine("Error: " + e.Message);
                        this.OutputProvider.WriteErrorLine(e.ToString());
                        // A failed insert is reported and followed by a one-second pause. The loop
                        // then moves on to the next key without retrying the failed one.
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                DateTime end = DateTime.Now;

                // The difference between the two counts need not equal itemCount, for example when
                // some inserts failed.
                long newCount = cache.Count;
                
                this.OutputProvider.WriteLine("");
                this.OutputProvider.WriteLine("AddTestData started at:  {0}", start.ToString());
                this.OutputProvider.WriteLine("AddTestData ended at:    {0}", end.ToString());
                this.OutputProvider.WriteLine("");
                this.OutputProvider.WriteLine("Old cache count :      " + count.ToString());
                this.OutputProvider.WriteLine("New cache count :      " + newCount.ToString());
            }
            catch (Exception e)
            {
                this.OutputProvider.WriteErrorLine("ERROR: \"" + cacheId + "\" cache: " + e.Message);
                this.OutputProvider.WriteErrorLine(e.ToString());
            }
            finally
            {
                // The client is disposed on every path once initialization has returned it.
                if (cache != null) cache.Dispose();
            }
            this.OutputProvider.WriteLine(System.Environment.NewLine);
            return;
        }


        public void AddTestData()
        {
            try
            {
                if (!ValidateParameters())
                {
                    return;
                }
                
                AddTestData(CacheName, Server, ItemCount, DataSize, AbsoluteExpiration, UserId, Password);
            }
            catch (Exception e)
            {
                this.OutputProvider.WriteErrorLine("Error: " + e.Message);
                this.OutputProvider.WriteErrorLine(e.ToString());
            }
        }

        public void InitializeCommandLinePrameters(string[] args)
        {
            object arglist = this;
            Alachisoft.NCache.Tools.Common.CommandLineArgumentParser.CommandLineParser(ref arglist, args);
        }

        #region Overrides
        /// <summary>
        /// All work runs here, so ProcessRecord stays empty.
        /// </summary>
        protected override void BeginProcessing()
        {
            try
            {
                this.OutputProvider = new PowerShellOutputConsole(this);
                TOOLNAME = "Add-TestData";
                AddTestData();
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
