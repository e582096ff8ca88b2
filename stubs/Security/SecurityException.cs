// Stand-in for the security exception that the cache server and the directory raise when the
// given credentials are refused. It derives from System.Security.SecurityException, so catches of
// either kind see it.
using System;

namespace Alachisoft.NCache.Runtime.Exceptions
{
    /// <summary>
    /// The caller's credentials were refused.
    /// </summary>
    public class SecurityException : System.Security.SecurityException
    {
        public SecurityException()
        {
        }

        public SecurityException(string message) : base(message)
        {
        }

        public SecurityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
