/*
 * Runs the security cmdlets in a ModuleSession with two PSCredential variables put in front of
 * every script. It then reads each node's SecurityConfig and each cache's user and group lists
 * back through CacheServer.Load. Many scripts chain several cmdlets with ';', so the steps within
 * one run happen in order; for example, security is enabled before a later removal is tested
 * against it. Refused calls are checked by comparing session.State snapshots taken before and
 * after, and the error list is checked in full and in order.
 */
using System.IO;
using System.Linq;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.Management;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs B10 to B13: the security cmdlets against the cache server and directory stand-ins, then
    /// the refused credentials, the duplicate, the unknown identity and the last administrator.
    /// </summary>
    public class SecurityCmdletTests
    {
        /// <summary>
        /// Defines $c with the password the sample state accepts and $bad with a wrong one. The
        /// string ends in "; " so a script can follow directly, and it is internal so other tests
        /// can reuse it.
        /// </summary>
        internal const string Credentials = "$c = New-Object System.Management.Automation.PSCredential('admin', (ConvertTo-SecureString 'Admin#123' -AsPlainText -Force)); "
            + "$bad = New-Object System.Management.Automation.PSCredential('admin', (ConvertTo-SecureString 'wrong' -AsPlainText -Force)); ";
        /// <summary>
        /// The messages call john a user and CacheAdmins a group, so the two constants cover both
        /// kinds of identity. Each names a DN and a domain controller for the directory check.
        /// </summary>
        private const string John = "-UserOrGroupName john -UserOrGroupDN 'CN=john,CN=Users,DC=example,DC=com' -DomainController dc1.example.com";
        private const string Admins = "-UserOrGroupName CacheAdmins -UserOrGroupDN 'CN=CacheAdmins,CN=Users,DC=example,DC=com' -DomainController dc1.example.com";

        private static string Run(ModuleSession session, string script)
        {
            // Every script gets the credential setup first, so $c and $bad exist in the scope of
            // the cmdlets that follow.
            return session.Run(Credentials + script);
        }

        private static SecurityConfig Map(string server)
        {
            return CacheServer.Load(server).Security;
        }

        private static string[] CacheIds(string server, string cache)
        {
            Alachisoft.NCache.Config.Dom.Security security = CacheServer.Load(server).Caches[cache].Config.CacheSettings.Security;
            // Lists user ids first and then group ids, which is why expected arrays put john
            // before CacheAdmins. A missing Security section or a null list counts as empty, so a
            // cache without security gives an empty array instead of throwing.
            return (security?.Users ?? new User[0]).Select(u => u.Id).Concat((security?.Groups ?? new Group[0]).Select(g => g.Id)).ToArray();
        }

        [Fact]
        public void AddPutsUsersAndGroupsInTheNodeAndCacheLists()
        {
            using ModuleSession session = new ModuleSession();

            // john is added as an administrator without enabling security; the CacheAdmins add
            // with -EnableSecurity Yes turns security on. Both are then added at cache level to
            // two caches through one comma-separated -CacheName.
            string text = Run(session, "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin " + John + " -EnableSecurity No; "
                + "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin " + Admins + " -EnableSecurity Yes; "
                + "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Cache -CacheName 'clusteredcache,pcache-stopped' " + John + " -EnableSecurity No; "
                + "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Cache -CacheName 'clusteredcache,pcache-stopped' " + Admins + " -EnableSecurity No");

            Assert.Contains("Successfully verified using primary controller", text);
            Assert.Contains("Info: NCache security successfully enabled on 127.0.0.1.", text);
            Assert.Empty(session.Errors);
            SecurityConfig map = Map("127.0.0.1");
            Assert.True(map.Enabled);
            Assert.Contains(map.Administrator.Users, u => u.Id == "john" && u.DN == "CN=john,CN=Users,DC=example,DC=com");
            Assert.Contains(map.Administrator.Groups, g => g.Id == "CacheAdmins");
            Assert.Equal(new[] { "john", "CacheAdmins" }, CacheIds("127.0.0.1", "clusteredcache"));
            Assert.Equal(new[] { "john", "CacheAdmins" }, CacheIds("127.0.0.2", "pcache-stopped"));
        }

        [Fact]
        public void AMissingAdministratorListTakesTheIdentityOfItsOwnKind()
        {
            using ModuleSession session = new ModuleSession();
            // This text must match the administrator entry in the sample state file exactly,
            // spacing included, or Replace changes nothing and the test would run on the unchanged
            // state.
            string sample = "\"Users\": [ { \"Id\": \"admin\", \"DN\": \"CN=admin,CN=Users,DC=example,DC=com\" } ]";
            // Node 1 gets a null user list and a single administrator group; node 2 gets both
            // lists null.
            File.WriteAllText(Path.Combine(session.Home, "127.0.0.1.json"), session.State("127.0.0.1.json").Replace(sample, "\"Users\": null, \"Groups\": [ { \"Id\": \"CacheAdmins\", \"DN\": \"CN=CacheAdmins,CN=Users,DC=example,DC=com\" } ]"));
            File.WriteAllText(Path.Combine(session.Home, "127.0.0.2.json"), session.State("127.0.0.2.json").Replace(sample, "\"Users\": null, \"Groups\": null"));

            // Removing the only group and adding john on node 1, then adding admin on node 2,
            // shows that each kind of identity goes into its own list even when that list started
            // as null.
            string text = Run(session, "Remove-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin -UserOrGroupName CacheAdmins; "
                + "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin " + John + " -EnableSecurity No; "
                + "Add-NCacheUserOrGroup -Server 127.0.0.2 -AdminCredentials $c -AccessLevel Admin -UserOrGroupName admin -UserOrGroupDN 'CN=admin,CN=Users,DC=example,DC=com' -DomainController dc1.example.com -EnableSecurity No");

            Assert.Contains("Info: Group CacheAdmins has been removed successfully from 127.0.0.1.", text);
            Assert.Empty(session.Errors);
            Assert.Equal(new[] { "john" }, Map("127.0.0.1").Administrator.Users.Select(u => u.Id));
            // The group list is left empty rather than null, since Assert.Empty throws on null.
            Assert.Empty(Map("127.0.0.1").Administrator.Groups);
            Assert.Equal(new[] { "admin" }, Map("127.0.0.2").Administrator.Users.Select(u => u.Id));
        }

        [Fact]
        public void RemoveTakesTheIdentityOutOfTheNodeAndCacheLists()
        {
            using ModuleSession session = new ModuleSession();
            Run(session, "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin " + John + " -EnableSecurity No; "
                + "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Cache -CacheName clusteredcache " + Admins + " -EnableSecurity No");

            string text = Run(session, "Remove-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin -UserOrGroupName john; "
                + "Remove-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Cache -CacheName clusteredcache -UserOrGroupName CacheAdmins");

            Assert.Contains("Info: User john has been removed successfully from 127.0.0.1.", text);
            Assert.Contains("Info: Group CacheAdmins has been removed successfully from 127.0.0.2.", text);
            Assert.Empty(session.Errors);
            // admin remains because it comes from the sample state; only the added john is
            // removed.
            Assert.Equal(new[] { "admin" }, Map("127.0.0.1").Administrator.Users.Select(u => u.Id));
            Assert.Empty(CacheIds("127.0.0.1", "clusteredcache"));
            Assert.Empty(CacheIds("127.0.0.2", "clusteredcache"));
        }

        [Fact]
        public void EnableTurnsSecurityOnAfterAPlainAddAndNeedsAdministrators()
        {
            using ModuleSession session = new ModuleSession();
            Run(session, "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin " + John + " -EnableSecurity No");

            string text = Run(session, "Enable-NCacheSecurity -Server '127.0.0.1,127.0.0.2' -AdminCredentials $c; Enable-NCacheSecurity -Server 127.0.0.3 -AdminCredentials $c");

            Assert.Contains("Info: NCache security successfully enabled on 127.0.0.1.", text);
            Assert.Contains("Info: NCache security successfully enabled on 127.0.0.2.", text);
            Assert.True(Map("127.0.0.1").Enabled && Map("127.0.0.2").Enabled);
            Assert.Equal("Error: Failed to enable security as no users or groups added. Please use the Add-NCacheUserOrGroup cmdlet to add users or groups before enabling security.", Assert.Single(session.Errors));
            Assert.False(Map("127.0.0.3").Enabled);
        }

        [Fact]
        public void DisableTurnsSecurityOffAndSaysSoWithoutAdministrators()
        {
            using ModuleSession session = new ModuleSession();
            // The sample state's administrator is enough to enable security here.
            Run(session, "Enable-NCacheSecurity -Server 127.0.0.1 -AdminCredentials $c");
            Assert.True(Map("127.0.0.1").Enabled);

            string text = Run(session, "Disable-NCacheSecurity -Server 127.0.0.1 -AdminCredentials $c; Disable-NCacheSecurity -Server 127.0.0.3 -AdminCredentials $c");

            Assert.Contains("Info: NCache security successfully disabled on 127.0.0.1.", text);
            Assert.False(Map("127.0.0.1").Enabled);
            Assert.Equal("Error: Security is already disabled on the specified server.", Assert.Single(session.Errors));
        }

        [Fact]
        public void WrongAdminCredentialsAreRefusedAndChangeNothing()
        {
            using ModuleSession session = new ModuleSession();
            Run(session, "Enable-NCacheSecurity -Server 127.0.0.2 -AdminCredentials $c");
            string[] before = { session.State("127.0.0.1.json"), session.State("127.0.0.2.json") };

            Run(session, "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $bad -AccessLevel Admin " + John + " -EnableSecurity Yes; "
                + "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $bad -AccessLevel Cache -CacheName clusteredcache " + John + " -EnableSecurity No; "
                + "Remove-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $bad -AccessLevel Admin -UserOrGroupName admin -DisableSecurity Yes; "
                + "Enable-NCacheSecurity -Server 127.0.0.1 -AdminCredentials $bad; Disable-NCacheSecurity -Server 127.0.0.2 -AdminCredentials $bad");

            // Each of the five cmdlets fails once with the permissions error, and the second count
            // shows no other error was written.
            Assert.Equal(5, session.Errors.Count(e => e == "Error: You do not have sufficient permissions to perform this operation."));
            Assert.Equal(5, session.Errors.Count);
            // Both node state files are unchanged, so no refused call wrote anything.
            Assert.Equal(before, new[] { session.State("127.0.0.1.json"), session.State("127.0.0.2.json") });
        }

        [Fact]
        public void AddingTheSameIdentityTwiceIsRefused()
        {
            using ModuleSession session = new ModuleSession();
            Run(session, "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Cache -CacheName clusteredcache " + John + " -EnableSecurity No");

            // admin already exists as an administrator in the sample state, and john was just
            // added to clusteredcache, so both calls hit the duplicate check.
            Run(session, "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin -UserOrGroupName admin -UserOrGroupDN 'CN=admin,CN=Users,DC=example,DC=com' -DomainController dc1.example.com -EnableSecurity No; "
                + "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Cache -CacheName clusteredcache " + John + " -EnableSecurity No");

            // The two duplicate messages differ by level: the administrator level writes an "Info"
            // text and the cache level an "Error" text, both as error records and in the order
            // called.
            Assert.Equal(new[] { "Info: User already exists", "Error: New user name already exist." }, session.Errors);
            Assert.Single(Map("127.0.0.1").Administrator.Users);
            // Node 2 still lists john once, so the refused second add wrote nothing.
            Assert.Equal(new[] { "john" }, CacheIds("127.0.0.2", "clusteredcache"));
        }

        [Fact]
        public void AnUnknownIdentityIsNeitherAddedNorRemoved()
        {
            using ModuleSession session = new ModuleSession();
            Run(session, "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Cache -CacheName clusteredcache " + John + " -EnableSecurity No");
            string before = session.State("127.0.0.1.json");

            // bob is not a valid identity for the directory check, so the add is refused. Removing
            // him at either level finds nothing to remove.
            Run(session, "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin -UserOrGroupName bob -UserOrGroupDN 'CN=bob,CN=Users,DC=example,DC=com' -DomainController dc1.example.com -EnableSecurity Yes; "
                + "Remove-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin -UserOrGroupName bob; "
                + "Remove-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Cache -CacheName clusteredcache -UserOrGroupName bob");

            // Matched exactly and in order; the first message ends with a space.
            Assert.Equal(new[] { "Error: User or Group credentials are not valid. ", "Error: User or Group does not exist.", "Error: User or Group does not exist." }, session.Errors);
            Assert.Equal(before, session.State("127.0.0.1.json"));
        }

        [Fact]
        public void RemovingTheLastAdministratorDisablesSecurityOnlyWhenAllowed()
        {
            using ModuleSession session = new ModuleSession();
            // Security is enabled with admin as the only administrator user; the group is added
            // only at cache level, so it does not count toward the administrators.
            Run(session, "Enable-NCacheSecurity -Server 127.0.0.1 -AdminCredentials $c; "
                + "Add-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Cache -CacheName clusteredcache " + Admins + " -EnableSecurity No");

            // With -DisableSecurity No, removing the last administrator is refused, and the checks
            // below show security stays on and admin stays listed.
            Run(session, "Remove-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin -UserOrGroupName admin -DisableSecurity No");
            Assert.Equal("Error: Failed to remove user admin because this user is the last user in the security administrators list and removing it would disable security on the server.", Assert.Single(session.Errors));
            Assert.True(Map("127.0.0.1").Enabled);
            Assert.Single(Map("127.0.0.1").Administrator.Users);

            // With -DisableSecurity Yes, the same removal goes through and turns security off;
            // both messages are written.
            string text = Run(session, "Remove-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Admin -UserOrGroupName admin -DisableSecurity Yes");
            Assert.Contains("Info: NCache security successfully disabled on 127.0.0.1.", text);
            Assert.Contains("Info: User admin has been removed successfully from 127.0.0.1.", text);
            Assert.False(Map("127.0.0.1").Enabled);
            Assert.Empty(Map("127.0.0.1").Administrator.Users);

            text = Run(session, "Remove-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Cache -CacheName 'clusteredcache,pcache' -UserOrGroupName CacheAdmins");
            Assert.Contains("Info: Group CacheAdmins has been removed successfully from 127.0.0.2.", text);
            Assert.Empty(CacheIds("127.0.0.1", "clusteredcache"));

            Run(session, "Remove-NCacheUserOrGroup -Server 127.0.0.1 -AdminCredentials $c -AccessLevel Cache -CacheName pcache-stopped -UserOrGroupName john");
            // Errors has not been cleared since the refused removal above, so Last is used to pick
            // this call's error.
            Assert.Equal("Error: There are no users or groups in the security administrators list to remove.", session.Errors.Last());
        }
    }
}
