// Stand-in for the security map of a cache server node: its administrators, the domain
// controllers they are checked against, and whether security is on. The cache server stand-in keeps
// one in each server's state file (plain properties, so System.Text.Json reads and writes it).
namespace Alachisoft.NCache.Common
{
    /// <summary>
    /// A node's security map.
    /// </summary>
    public class SecurityConfig
    {
        public bool Enabled { get; set; }

        public Administrator Administrator { get; set; } = new Administrator();

        public DomainController DomainController { get; set; }

        public DomainController SecondaryDomainController { get; set; }
    }

    /// <summary>
    /// The node's administrators: users and groups of the directory.
    /// </summary>
    public class Administrator
    {
        public User[] Users { get; set; } = new User[0];

        public Group[] Groups { get; set; } = new Group[0];
    }

    /// <summary>
    /// A domain controller by name and port.
    /// </summary>
    public class DomainController
    {
        public string DomainControllerName { get; set; }

        public int Port { get; set; }
    }
}
