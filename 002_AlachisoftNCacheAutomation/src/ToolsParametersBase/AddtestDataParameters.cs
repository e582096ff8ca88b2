/*
 * Describes a test-data run against one cache: how many items to add, how large each one is and
 * when they expire, plus an optional list of servers to connect to. The count and size are longs
 * and the expiration is a double. All three have defaults on their backing fields, and this class
 * checks none of their ranges, so the limits given in the help text are left to the code that
 * reads these values.
 */
using System.Management.Automation;
using Alachisoft.NCache.Automation.Util;

namespace Alachisoft.NCache.Automation.ToolsParametersBase
{
    /// <summary>
    /// Parameters for filling a cache with test items of a fixed size.
    /// </summary>
    public class AddtestDataParameters : ParameterBase
    {
        private string _cacheName = string.Empty;
        private string _server = string.Empty;
        /// <summary>
        /// With the defaults, 10 items of 1024 bytes each add 10,240 bytes of payload.
        /// </summary>
        private long _itemCount = 10;
        /// <summary>
        /// This is a long, so sizes beyond int's range bind. Zero or negative values are not
        /// rejected here.
        /// </summary>
        private long _dataSize = 1024;
        /// <summary>
        /// In seconds; 300 unless given, and never less than 15.
        /// </summary>
        private double _absoluteExpiration = 300;

        /// <summary>
        ///  Name of the target cache.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true, HelpMessage = "Specifies the name of the cache to add the test data to.")]
        [ValidateNotNullOrEmpty]
        [CLIArgument("cn", "cache-name", "Specifies the name of the cache.", false, true)]
        public string CacheName
        {
            // The name is bound from position 0 or from a piped string, after
            // ValidateNotNullOrEmpty has run.
            get { return _cacheName; }
            set { _cacheName = value; }
        }

        /// <summary>
        ///  Comma-separated IPs of the servers the client connects to; empty uses the client's own
        ///  configuration.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the IPs of the cache servers to connect to, separated by commas e.g. 203.0.113.10,203.0.113.9")]
        [CLIArgument("s", "server", "Specifies the IPs of the cache servers to connect to, separated by commas e.g. 203.0.113.10,203.0.113.9", null, false)]
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the number of items to add. Default is 10.")]
        [CLIArgument("ic", "item-count", "Specifies the number of items to add. Default is 10.", null, false)]
        public long ItemCount
        {
            // Zero and negative counts bind unchanged.
            get { return _itemCount; }
            set { _itemCount = value; }
        }

        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the size of each item in bytes. Default is 1024.")]
        [CLIArgument("ds", "data-size", "Specifies the size of each item in bytes. Default is 1024.", null, false)]
        public long DataSize
        {
            get { return _dataSize; }
            set { _dataSize = value; }
        }

        /// <summary>
        /// This is a double, so fractional seconds such as 15.5 bind. The minimum of 15 from the
        /// help text is not enforced in this class, so 10 binds too.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, HelpMessage = "Specifies the absolute expiration of each item in seconds, at least 15. Default is 300.")]
        [CLIArgument("ae", "absolute-expiration", "Specifies the absolute expiration of each item in seconds, at least 15. Default is 300.", null, false)]
        public double AbsoluteExpiration
        {
            get { return _absoluteExpiration; }
            set { _absoluteExpiration = value; }
        }
    }
}
