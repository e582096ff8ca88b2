using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Alachisoft.NCache.Common.RuntimeEnvironment
{
    /// <summary>
    /// What a relaunch is asked for: the argument the daemon was given and the command the
    /// relaunched daemon receives.
    /// </summary>
    public class RuntimeOption
    {
        public string Argument { get; set; }

        public string Command { get; set; }
    }

    /// <summary>
    /// The runtime this daemon runs on, and how to start it again there.
    /// </summary>
    public class NCacheRuntimeEnvironment
    {
        private static readonly NCacheRuntimeEnvironment s_environment = new NCacheRuntimeEnvironment();

        public static NCacheRuntimeEnvironment GetEnvironment
        {
            get { return s_environment; }
        }

        /// <summary>
        /// Start info that launches this same daemon, on this machine's runtime, with the option's
        /// command as its first argument. Run through the dotnet host, the host is started with
        /// the daemon's assembly; run as its own executable, that executable is started.
        /// </summary>
        public ProcessStartInfo GetLoaderServiceProcessInfo(RuntimeOption option)
        {
            string host = Environment.ProcessPath;
            ProcessStartInfo info = new ProcessStartInfo(host) { UseShellExecute = false };
            if (Path.GetFileNameWithoutExtension(host).Equals("dotnet", StringComparison.OrdinalIgnoreCase))
            {
                info.ArgumentList.Add(Assembly.GetEntryAssembly().Location);
            }
            info.ArgumentList.Add(option.Command);
            return info;
        }
    }
}
