// Stand-in for the identities that security maps and cache security lists hold: a user or a
// group of the directory, by its name (Id) and distinguished name (DN).
namespace Alachisoft.NCache.Common
{
    /// <summary>
    /// An identity in a security list.
    /// </summary>
    public interface IAdmin
    {
        string Id { get; set; }

        string DN { get; set; }
    }

    /// <summary>
    /// A directory user in a security list.
    /// </summary>
    public class User : IAdmin
    {
        public User()
        {
        }

        public User(string id, string dn)
        {
            Id = id;
            DN = dn;
        }

        public string Id { get; set; }

        public string DN { get; set; }
    }

    /// <summary>
    /// A directory group in a security list.
    /// </summary>
    public class Group : IAdmin
    {
        public Group()
        {
        }

        public Group(string id, string dn)
        {
            Id = id;
            DN = dn;
        }

        public string Id { get; set; }

        public string DN { get; set; }
    }
}
