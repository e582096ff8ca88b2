/*
 * Runs the licence, TLS, persistence and playground cmdlets through a PowerShell ModuleSession. It
 * checks the text each run returns and the error records gathered in session.Errors, then reads
 * each node's stored state back through CacheServer.Load to confirm what changed. Each test opens
 * its own session in a using, so the session is disposed when the test ends. The licence refusal
 * tests share AssertRefusedBothWays. The table-driven tests clear Errors before each case so that
 * Assert.Single sees only that case's error.
 */
using System.IO;
using System.Linq;
using Alachisoft.NCache.Management;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs B1-B9, B19 and B20: the licence, TLS, persistence and playground cmdlets in PowerShell
    /// against the stand-ins' sample state, then the rules they rest on.
    /// </summary>
    public class PersistenceTlsLicenceCmdletTests
    {
        /// <summary>
        /// This key reaches the licence server, as the refusal tests below show, while the
        /// three-letter key "ABC" is stopped with "Invalid key specified.", so it passes the key
        /// checks made before that call.
        /// </summary>
        private const string Key = "ABCDEFGHIJKLMNOPQRSTUVWX";
        /// <summary>
        /// Starts with a space so it can be appended straight after another parameter. It supplies
        /// all three contact fields; the validation table leaves out one of them per case to get
        /// each "must be specified" error.
        /// </summary>
        private const string Person = " -FirstName Ann -LastName Lee -Email ann@example.com";
        /// <summary>
        /// Holds only the certificate name and thumbprint. Every Enable-NCacheTLS script must add a
        /// communication switch, or the cmdlet raises the ArgumentException checked further down.
        /// </summary>
        private const string Tls = " -CertificateName cert1 -CertificateThumbprint AB12CD";

        /// <summary>
        /// Runs a script locally and with -Server 127.0.0.1; each run ends in the licence server's
        /// refusal, written as an error and as nothing else.
        /// </summary>
        private static void AssertRefusedBothWays(string script, string request)
        {
            using ModuleSession session = new ModuleSession();
            // The empty string runs the cmdlet locally; the second entry sends the same request
            // through -Server. Its leading space is needed because it is appended to the script
            // with no separator.
            foreach (string server in new[] { "", " -Server 127.0.0.1" })
            {
                // Errors is cleared so the second run is checked alone; without this,
                // Assert.Single would see both refusals and fail.
                session.Errors.Clear();
                session.Run(script + server);
                // Assert.Single fails if the refusal is written twice or alongside another error.
                // The request word completes the sentence, e.g. "activation" gives "The licence
                // server refused the activation request."
                Assert.Equal("The licence server refused the " + request + " request.", Assert.Single(session.Errors).Trim());
            }
            // Output is never cleared, so this check covers both runs: the refusal appears only as
            // an error record and no success text is printed.
            Assert.DoesNotContain(session.Output, o => o.Contains("refused") || o.Contains("SUCCESS"));
        }

        [Fact]
        public void RegisterNCacheIsRefusedLocallyAndThroughAServer()
        {
            AssertRefusedBothWays("Register-NCache -Key " + Key + " -Environment prod" + Person, "activation");
        }

        [Fact]
        public void RegisterNCacheEvaluationIsRefusedLocallyAndThroughAServer()
        {
            // The short evaluation key EVAL1 still reaches the licence server, so
            // Register-NCacheEvaluation does not reject it the way Register-NCache rejects "ABC".
            AssertRefusedBothWays("Register-NCacheEvaluation -Key EVAL1" + Person, "evaluation registration");
        }

        [Fact]
        public void UnregisterNCacheIsRefusedLocallyAndThroughAServer()
        {
            // Deactivation takes only the key, with no environment or contact fields.
            AssertRefusedBothWays("Unregister-NCache -Key " + Key, "deactivation");
        }

        [Fact]
        public void LicenceCmdletsValidateInTheirOrderBeforeAskingTheLicenceServer()
        {
            using ModuleSession session = new ModuleSession();
            string full = "Register-NCache -Key " + Key + " -Environment prod" + Person;
            (string script, string error)[] cases =
            {
                ("Register-NCache -Environment prod" + Person, "Key must be specified."),
                ("Register-NCache -Key ABC -Environment prod" + Person, "Invalid key specified."),
                ("Register-NCache -KeyType Extension -Key " + Key + " -Environment prod" + Person, "Invalid key specified."),
                ("Register-NCache -Key " + Key + Person, "Environment name must be specified."),
                ("Register-NCache -Key " + Key + " -Environment prod -LastName Lee -Email a@b.c", "First Name must be specified"),
                ("Register-NCache -Key " + Key + " -Environment prod -FirstName Ann -Email a@b.c", "Last Name must be specified"),
                ("Register-NCache -Key " + Key + " -Environment prod -FirstName Ann -LastName Lee", "Email must be specified"),
                ("Register-NCacheEvaluation" + Person, "Atleast one key (Evaluation Key or Extension key) must be specified."),
                ("Register-NCacheEvaluation -Key EVAL1 -LastName Lee -Email a@b.c", "First Name must be specified"),
                ("Register-NCacheEvaluation -Key EVAL1 -FirstName Ann -LastName Lee", "Email must be specified"),
                (full + " -Server 127.0.0.9", "Error: NCache service could not be contacted on server."),
                ("Unregister-NCache -Key " + Key + " -Server 127.0.0.9", "Error: NCache service could not be contacted on server.")
            };
            // Each case breaks one requirement, so the single expected error shows which check
            // fires. For example, -KeyType Extension with the same Key gives "Invalid key
            // specified.", although the default key type accepts that key.
            foreach ((string script, string error) in cases)
            {
                session.Errors.Clear();
                session.Run(script);
                // Trim drops surrounding whitespace so the text can be matched exactly;
                // Assert.Single also fails if validation writes a second error.
                Assert.Equal(error, Assert.Single(session.Errors).Trim());
            }
        }

        [Fact]
        public void EnableNCacheTlsStoresTheSettingsOnTheNamedNodesOrLocally()
        {
            using ModuleSession session = new ModuleSession();
            // Both nodes are passed as one quoted, comma-separated string, and the success message
            // repeats that list as given. Only -ClientServerCommunication is set.
            string text = session.Run("Enable-NCacheTLS -Node '127.0.0.1,127.0.0.2'" + Tls + " -ClientServerCommunication");

            Assert.Contains("TLS settings enabled successfully on node(s): 127.0.0.1,127.0.0.2", text);
            foreach (string node in new[] { "127.0.0.1", "127.0.0.2" })
            {
                TlsSettings tls = CacheServer.Load(node).Tls;
                // The tuple is compared element by element: both certificate fields, Enabled, and
                // client-server true, while server-to-server stays false because its switch was
                // not given.
                Assert.Equal(("cert1", "AB12CD", true, true, false), (tls.CertificateName, tls.CertificateThumbprint, tls.Enabled, tls.ClientServerCommunication, tls.ServerToServerCommunication));
            }

            Assert.Contains("TLS settings enabled successfully.", session.Run("Enable-NCacheTLS -CertificateName local -CertificateThumbprint EF -ServerToServerCommunication"));
            // The property pattern also fails when Tls is null, so it checks both that settings
            // exist and what they hold.
            Assert.True(CacheServer.Load("127.0.0.1").Tls is { CertificateName: "local", ServerToServerCommunication: true });
            Assert.Equal("cert1", CacheServer.Load("127.0.0.2").Tls.CertificateName);
            // Errors is not cleared, so this confirms that neither run wrote an error.
            Assert.Empty(session.Errors);
        }

        [Fact]
        public void DisableNCacheTlsRemovesTheSettingsFromTheNamedNodesOrLocally()
        {
            using ModuleSession session = new ModuleSession();
            // Only -BridgeCommunication is given. The empty Errors check at the end shows this
            // switch is also accepted as a communication type.
            session.Run("Enable-NCacheTLS -Node '127.0.0.1,127.0.0.2'" + Tls + " -BridgeCommunication");

            // Disabling one node sets its Tls to null and leaves the other node's settings in
            // place.
            Assert.Contains("TLS settings disabled successfully from node(s): 127.0.0.2", session.Run("Disable-NCacheTLS -Node 127.0.0.2"));
            Assert.Null(CacheServer.Load("127.0.0.2").Tls);
            Assert.NotNull(CacheServer.Load("127.0.0.1").Tls);

            // Without -Node the disable acts on the local node, 127.0.0.1.
            Assert.Contains("TLS settings disabled successfully.", session.Run("Disable-NCacheTLS"));
            Assert.Null(CacheServer.Load("127.0.0.1").Tls);
            Assert.Empty(session.Errors);
        }

        [Fact]
        public void EnableNCacheTlsWithoutACommunicationTypeSaysSoAndStoresNothing()
        {
            using ModuleSession session = new ModuleSession();
            // Two commands joined by ';' run in one script, one with a node list and one local,
            // and both lack a communication switch.
            session.Run("Enable-NCacheTLS -Node '127.0.0.1,127.0.0.2'" + Tls + "; Enable-NCacheTLS" + Tls);

            // Exactly two such errors are expected for the two commands, and the null settings on
            // both nodes show that nothing was stored.
            Assert.Equal(2, session.Errors.Count(e => e.StartsWith("ArgumentException: At least one communication type")));
            Assert.Null(CacheServer.Load("127.0.0.1").Tls);
            Assert.Null(CacheServer.Load("127.0.0.2").Tls);
        }

        [Fact]
        public void SuspendNCacheDataPersistencePausesEachActiveNode()
        {
            using ModuleSession session = new ModuleSession();
            string text = session.Run("Suspend-NCacheDataPersistence -CacheName pcache");

            Assert.Contains("- 127.0.0.1: Successfully completed.\n- 127.0.0.2: Successfully completed.", text);
            Assert.Contains("Operation succesfully completed on all nodes.", text);
            Assert.True(CacheServer.Load("127.0.0.1").Caches["pcache"].PersistencePaused);
            Assert.True(CacheServer.Load("127.0.0.2").Caches["pcache"].PersistencePaused);
        }

        [Fact]
        public void ResumeNCacheDataPersistenceUndoesTheSuspension()
        {
            using ModuleSession session = new ModuleSession();
            // The cache is paused first so the resume has a paused state to undo.
            session.Run("Suspend-NCacheDataPersistence -CacheName pcache");
            string text = session.Run("Resume-NCacheDataPersistence -CacheName pcache -Servers 127.0.0.2");

            Assert.Contains("- 127.0.0.1: Successfully completed.\n- 127.0.0.2: Successfully completed.", text);
            Assert.Contains("Operation succesfully completed on all nodes.", text);
            Assert.False(CacheServer.Load("127.0.0.1").Caches["pcache"].PersistencePaused);
            Assert.False(CacheServer.Load("127.0.0.2").Caches["pcache"].PersistencePaused);
        }

        [Fact]
        public void PersistenceCmdletsReportWrongCacheKindsAndStoppedCaches()
        {
            using ModuleSession session = new ModuleSession();
            // The export file lives under the session's Home directory, so each test has its own
            // file.
            string export = Path.Combine(session.Home, "out.json");
            (string script, string error)[] cases =
            {
                ("Suspend-NCacheDataPersistence -CacheName localcache", "Specified cache is not a persistence cache."),
                ("Resume-NCacheDataPersistence -CacheName clusteredcache", "Specified cache is not a persistence cache."),
                ("Suspend-NCacheDataPersistence -CacheName pcache-stopped", "'pcache-stopped' is not running on any server."),
                ("Resume-NCacheDataPersistence -CacheName pcache-stopped", "'pcache-stopped' is not running on any server."),
                ("Suspend-NCacheDataPersistence -CacheName nosuch", "Specified cache is not registered on the server"),
                ("Export-NCachePersistenceData -CacheName localcache -UNCPath '" + export + "'", "Error: Export is not supported for local-cache topology."),
                ("Export-NCachePersistenceData -CacheName clusteredcache -UNCPath '" + export + "'", "Error: Specified cache is not peristence cache."),
                ("Import-NCachePersistenceData -CacheName localcache -UNCPath '" + export + "'", "Error: Import is not supported for local-cache topology."),
                ("Export-NCachePersistenceData -CacheName pcache -UNCPath '" + Path.Combine(session.Home, "missing", "out.json") + "'", "Could not complete operation on")
            };
            // This export runs before the cases so that the Import case has an existing file to
            // read. Its output is not checked, and the per-case clear removes any error it wrote.
            session.Run("Export-NCachePersistenceData -CacheName pcache -UNCPath '" + export + "'");
            // Export on localcache fails on topology before the persistence check, while
            // clusteredcache reaches that check. The path under a directory that does not exist
            // makes the export fail.
            foreach ((string script, string error) in cases)
            {
                session.Errors.Clear();
                session.Run(script);
                // StartsWith is used because some messages continue past the expected prefix, such
                // as "Could not complete operation on" followed by more text.
                Assert.StartsWith(error, Assert.Single(session.Errors));
            }
        }

        [Fact]
        public void ExportNCachePersistenceDataWritesTheItemsAndListsTheirTypes()
        {
            using ModuleSession session = new ModuleSession();
            string export = Path.Combine(session.Home, "out.json");
            // Adds three 8-byte items to pcache; the export is later expected to hold the keys
            // "0", "1" and "2" and the value type System.Byte[].
            session.Run("Add-TestData -CacheName pcache -ItemCount 3 -DataSize 8");

            string text = session.Run("Export-NCachePersistenceData -CacheName pcache -UNCPath '" + export + "'");

            Assert.Contains("Export operation of 'pcache' on server", text);
            Assert.Contains("' started at ", text);
            Assert.Contains("' completed at ", text);
            string written = File.ReadAllText(export);
            // The keys are matched with their JSON quotes so that a bare digit elsewhere in the
            // file cannot satisfy the check.
            Assert.All(new[] { "\"0\"", "\"1\"", "\"2\"", "System.Byte[]" }, k => Assert.Contains(k, written));

            // -ShowAllTypes is given without -UNCPath and lists the stored value types in the
            // output. The expected text must match exactly, including the two spaces before
            // "stored".
            text = session.Run("Export-NCachePersistenceData -CacheName pcache -ShowAllTypes");
            Assert.Contains("User data types  stored in 'pcache' :\n - System.Byte[]", text);
            Assert.Empty(session.Errors);
        }

        [Fact]
        public void ImportNCachePersistenceDataReadsAnExportIntoTheStoppedCache()
        {
            using ModuleSession session = new ModuleSession();
            string export = Path.Combine(session.Home, "out.json");
            // Adding the data and exporting it run in one script, so the export already contains
            // the three items.
            session.Run("Add-TestData -CacheName pcache -ItemCount 3 -DataSize 8; Export-NCachePersistenceData -CacheName pcache -UNCPath '" + export + "'");

            // The target is the persistence cache that is not running, which is the state in which
            // Import is accepted.
            string text = session.Run("Import-NCachePersistenceData -CacheName pcache-stopped -UNCPath '" + export + "'");

            Assert.Contains("Import operation of 'pcache-stopped' on server", text);
            Assert.Contains("' completed at ", text);
            Assert.Equal(new[] { "0", "1", "2" }, CacheServer.Load("127.0.0.1").Caches["pcache-stopped"].Items.Keys.OrderBy(k => k));
            // The second node also holds all three items, so the import fills each node of the
            // cache and not only the first.
            Assert.Equal(3, CacheServer.Load("127.0.0.2").Caches["pcache-stopped"].Items.Count);
            Assert.Empty(session.Errors);
        }

        [Fact]
        public void ImportNCachePersistenceDataRefusesARunningCache()
        {
            using ModuleSession session = new ModuleSession();
            string export = Path.Combine(session.Home, "out.json");
            session.Run("Add-TestData -CacheName pcache -ItemCount 2 -DataSize 8; Export-NCachePersistenceData -CacheName pcache -UNCPath '" + export + "'");
            // Renames key "1" to "imported" in the export, so any partial import into the running
            // cache would show up as that key.
            File.WriteAllText(export, File.ReadAllText(export).Replace("\"1\"", "\"imported\""));

            session.Run("Import-NCachePersistenceData -CacheName pcache -UNCPath '" + export + "'");

            // The refusal names the node where pcache runs and is the only error written.
            Assert.Equal("Error: pcache is running on 127.0.0.1. Stop the cache first and try again.", Assert.Single(session.Errors));
            // The marker key is absent, so no items were loaded before the refusal.
            Assert.DoesNotContain("imported", CacheServer.Load("127.0.0.1").Caches["pcache"].Items.Keys);
        }

        [Fact]
        public void StartNCachePlaygroundProcessRecordsItRunning()
        {
            using ModuleSession session = new ModuleSession();
            string text = session.Run("Start-NCachePlaygroundProcess -Server 127.0.0.1");

            Assert.Contains("NCachePlayground has been started successfully.", text);
            // The running state is stored on the node and read back, not only reported in the
            // output.
            Assert.True(CacheServer.Load("127.0.0.1").PlaygroundRunning);
            Assert.Empty(session.Errors);
        }

        [Fact]
        public void StopNCachePlaygroundProcessRecordsItStopped()
        {
            using ModuleSession session = new ModuleSession();
            // The process is started first so the stop has something to stop.
            session.Run("Start-NCachePlaygroundProcess -Server 127.0.0.1");
            string text = session.Run("Stop-NCachePlaygroundProcess -Server 127.0.0.1");

            Assert.Contains("NCachePlayground has been stopped successfully.", text);
            Assert.False(CacheServer.Load("127.0.0.1").PlaygroundRunning);
            Assert.Empty(session.Errors);
        }

        [Fact]
        public void StopNCachePlaygroundProcessSaysWhenItIsAlreadyStopped()
        {
            using ModuleSession session = new ModuleSession();
            // No start precedes this call, so the playground is stopped in the sample state. The
            // "already stopped" notice arrives as an error record, not as output.
            session.Run("Stop-NCachePlaygroundProcess -Server 127.0.0.1");

            Assert.Equal("NCachePlayground is already stopped.", Assert.Single(session.Errors).Trim());
        }
    }
}
