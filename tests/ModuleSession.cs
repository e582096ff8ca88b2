using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;

namespace Tests
{
    /// <summary>
    /// A PowerShell host in this process with the built module imported, over a fresh copy of the
    /// stand-ins' sample state (CACHE_STANDIN_HOME points at it while the session lives).
    /// </summary>
    public sealed class ModuleSession : IDisposable
    {
        private static readonly string ModulePath = typeof(Alachisoft.NCache.Automation.ToolsBase.SetTLSBase).Assembly.Location;
        private readonly PowerShell _shell;

        public string Home { get; }

        public List<string> Output { get; } = new List<string>();

        public List<string> Errors { get; } = new List<string>();

        public List<string> Warnings { get; } = new List<string>();

        public ModuleSession()
        {
            Home = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            CopyFolder(Path.Combine(AppContext.BaseDirectory, "sample"), Home);
            Environment.SetEnvironmentVariable("CACHE_STANDIN_HOME", Home);
            _shell = PowerShell.Create();
            _shell.AddCommand("Import-Module").AddParameter("Name", ModulePath).Invoke();
            _shell.Commands.Clear();
        }

        /// <summary>
        /// Runs a script; its output, errors and warnings are added to the session's lists and
        /// the text of all three is returned.
        /// </summary>
        public string Run(string script)
        {
            _shell.Streams.ClearStreams();
            _shell.Commands.Clear();
            _shell.AddScript(script);
            List<string> output = _shell.Invoke().Select(o => o?.ToString()).ToList();
            List<string> errors = _shell.Streams.Error.Select(e => e.ToString()).ToList();
            List<string> warnings = _shell.Streams.Warning.Select(w => w.Message).ToList();
            Output.AddRange(output);
            Errors.AddRange(errors);
            Warnings.AddRange(warnings);
            return string.Join("\n", output.Concat(errors).Concat(warnings));
        }

        /// <summary>
        /// The text of a state file of the stand-ins, for checking what a command stored.
        /// </summary>
        public string State(string fileName)
        {
            return File.ReadAllText(Path.Combine(Home, fileName));
        }

        public void Dispose()
        {
            _shell.Dispose();
            Environment.SetEnvironmentVariable("CACHE_STANDIN_HOME", null);
            Directory.Delete(Home, true);
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
