/*
 * Runs UpdateCacheSettings as a command-line tool instead of as a cmdlet.
 * InitializeCommandLinePrameters binds the raw arguments to the tool's properties, and
 * CommandLineOutputConsole writes results to the console, which RunOnConsole captures. The first
 * test uses a ModuleSession only to provide sample state; the parser test needs no state.
 */
using System;
using System.IO;
using Alachisoft.NCache.Automation.ToolsBase;
using Alachisoft.NCache.Automation.ToolsOutput;
using Alachisoft.NCache.Automation.Util;
using Alachisoft.NCache.Management;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Job B21: a cmdlet filled from command-line arguments, then run with the console output.
    /// </summary>
    public class CommandLineTests
    {
        /// <summary>
        /// Console.Out is restored in finally even if the action throws; the captured text is
        /// returned only when the action completes.
        /// </summary>
        private static string RunOnConsole(Action action)
        {
            TextWriter output = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(output);
            }
            return captured.ToString();
        }

        [Fact]
        public void CmdletRunsFromCommandLineArgumentsAndListsItsOptions()
        {
            using ModuleSession session = new ModuleSession();
            UpdateCacheSettings tool = new UpdateCacheSettings();
            // Mixes a positional cache name with the -n, --value and /s switch forms.
            tool.InitializeCommandLinePrameters(new[] { "pcache", "-n", "AutoStart", "--value", "true", "/s", "127.0.0.1", "-nl" });
            tool.OutputProvider = new CommandLineOutputConsole();

            string printed = RunOnConsole(tool.UpdateSetting);

            Assert.Contains("Successfully Updated AutoStart to TRUE", printed);
            Assert.True(CacheServer.Load("127.0.0.2").Caches["pcache"].Config.CacheSettings.AutoStartCacheOnServiceStartup);
            string usage = tool.GenerateOptionUsage();
            foreach (string option in new[] { "-cn, --cache-name", "-n, --name", "-v, --value", "-s, --server", "-nl, --no-logo", "-h, --help" })
            {
                Assert.Contains(option, usage);
            }
        }

        [Fact]
        public void ParserBindsEveryFormAndRefusesAMissingValue()
        {
            UpdateCacheSettings tool = new UpdateCacheSettings();
            // A positional value after named ones still binds to CacheName, and /h sets IsUsage.
            tool.InitializeCommandLinePrameters(new[] { "/name", "AutoStart", "--server", "127.0.0.2", "pcache", "-v", "false", "/h" });

            Assert.Equal(CacheSettingsParam.AutoStart, tool.Name);
            Assert.Equal("127.0.0.2", tool.Server);
            Assert.Equal("pcache", tool.CacheName);
            Assert.Equal("false", tool.Value);
            Assert.True(tool.IsUsage);

            // A switch with no following value, and a second positional with nothing to bind to,
            // both throw ArgumentException.
            Assert.Throws<ArgumentException>(() => new UpdateCacheSettings().InitializeCommandLinePrameters(new[] { "pcache", "--value" }));
            Assert.Throws<ArgumentException>(() => new UpdateCacheSettings().InitializeCommandLinePrameters(new[] { "pcache", "other" }));
        }
    }
}
