/*
 * Starts the built daemon DLL through dotnet as a separate process with standard output
 * redirected. Output lines arrive on an event thread and are added to a shared list under a lock,
 * while WaitForLine polls that list from the test thread. Each test kills only the process it
 * started, or waits for that process to exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built loader daemon as its users start it. Each test ends only the processes it
    /// started, by their ids.
    /// </summary>
    public class LoaderDaemonTests
    {
        /// <summary>
        /// The daemon DLL is expected next to the test binaries.
        /// </summary>
        private static readonly string Daemon = Path.Combine(AppContext.BaseDirectory, "NCLoaderDaemon.dll");

        private static Process StartDaemon(List<string> lines, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add(Daemon);
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            Process process = new Process { StartInfo = info };
            // The handler runs on another thread, hence the lock; a null Data marks the end of the
            // stream.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.Start();
            // Asynchronous reading has to begin after Start; otherwise no lines are received.
            process.BeginOutputReadLine();
            return process;
        }

        private static string WaitForLine(List<string> lines, string text)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 100 ms for up to 30 s, then throws with all the lines collected so far.
            while (watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                lock (lines)
                {
                    // The lock is held only for the search and released during the sleep, so the
                    // handler can keep adding lines.
                    string line = lines.Find(l => l.Contains(text));
                    if (line != null)
                    {
                        return line;
                    }
                }
                System.Threading.Thread.Sleep(100);
            }
            throw new TimeoutException("No line with '" + text + "' in: " + string.Join("\n", lines));
        }

        [Fact]
        public void StartLogsBothEventsStartsTheHostAndKeepsRunning()
        {
            List<string> lines = new List<string>();
            using Process daemon = StartDaemon(lines, "start");
            try
            {
                WaitForLine(lines, "NCache execution daemon has started.");
                Assert.Contains(lines, l => l.Contains("executiondaemon is starting"));
                Assert.Contains(lines, l => l.Contains("Loader host started."));
                // Still running after 1 s shows that the start branch keeps the process alive.
                Assert.False(daemon.WaitForExit(1000));
            }
            finally
            {
                daemon.Kill();
            }
        }

        [Fact]
        public void AnotherArgumentStartsAChildThatRunsTheStartBranch()
        {
            List<string> lines = new List<string>();
            using Process parent = StartDaemon(lines, "service");
            string started = WaitForLine(lines, "NCache execution daemon has started.");
            // The child's process id is parsed from the "process N" text in the started line.
            int childId = int.Parse(Regex.Match(started, @"process (\d+)").Groups[1].Value);
            using Process child = Process.GetProcessById(childId);
            try
            {
                Assert.NotEqual(parent.Id, childId);
                // The parent exits with 0 within 30 s while the child keeps running.
                Assert.True(parent.WaitForExit(30000));
                Assert.Equal(0, parent.ExitCode);
                Assert.False(child.HasExited);
            }
            finally
            {
                child.Kill();
            }
        }

        [Fact]
        public void NoArgumentDoesNothing()
        {
            List<string> lines = new List<string>();
            using Process daemon = StartDaemon(lines);
            Assert.True(daemon.WaitForExit(30000));
            // The untimed WaitForExit also waits for the redirected output to end, so the list is
            // complete before it is checked.
            daemon.WaitForExit();
            Assert.Equal(0, daemon.ExitCode);
            Assert.Empty(lines);
        }
    }
}
