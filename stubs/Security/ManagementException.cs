// Stand-in for the management exception that the cache server raises when it cannot be contacted
// or a management call fails on its side.
using System;

namespace Alachisoft.NCache.Runtime.Exceptions
{
    /// <summary>
    /// A management call failed; the inner exception, when there is one, says why.
    /// </summary>
    public class ManagementException : Exception
    {
        public ManagementException()
        {
        }

        public ManagementException(string message) : base(message)
        {
        }

        public ManagementException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
