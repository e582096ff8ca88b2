// Stand-in support: the folder where every stand-in in stubs/ keeps its state, so that separate
// processes (the module in PowerShell, the tests, the programs) see the same servers.
using System;
using System.IO;

namespace Alachisoft.NCache.Stubs
{
    /// <summary>
    /// The state folder: the one that CACHE_STANDIN_HOME names, else a folder under the system's
    /// temp folder.
    /// </summary>
    public static class StandInHome
    {
        public const string Variable = "CACHE_STANDIN_HOME";

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(Variable);
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "cache-standin");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }
}
