// Stand-in for a cache's security lists in its configuration: the users and groups that may use
// the cache.
using Alachisoft.NCache.Common;

namespace Alachisoft.NCache.Config.Dom
{
    /// <summary>
    /// The users and groups of one cache.
    /// </summary>
    public class Security
    {
        public User[] Users { get; set; }

        public Group[] Groups { get; set; }
    }
}
