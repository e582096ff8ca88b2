/*
 * Runs the loader host in this process, or relaunches itself with a "start" command through the
 * runtime environment. Before either path it hooks assembly resolution, so dependencies that are
 * not found are loaded from a deploy folder or a lib folder.
 */
using System;
using System.Threading;
using Alachisoft.NCache.Common;
using Alachisoft.NCache.SocketServer;
using System.Diagnostics;
using System.Reflection;
using Alachisoft.NCache.Common.RuntimeEnvironment;

namespace Alachisoft.NCache.LoaderDaemon
{
    /// <summary>
    /// when ncache run as service,these are the entry point for this service.
    /// </summary>
    internal class NCLoaderDaemon
    {
        /// <summary> instance of service. </summary>
        private static NLoaderHost s_loaderhost;

        /// <summary>
        ///  Service starts as main thread with this method.
        /// </summary>
        static void Main(string[] args)
        {
            // The resolver is registered first so that assemblies needed by Loader and Start can
            // already be resolved.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(GetAssembly);
            Loader(args);
        }

        private static void Loader(string[] args)
        {
            // With no arguments nothing runs and the process exits.
            if (args.Length > 0)
            {
                if (args[0].Equals("start"))
                {
                    AppUtil.LogEvent("NCacheSvc", "NCache executiondaemon is starting..... ", EventLogEntryType.Information, 3, 1025);
                    Start();
                }
                else
                {
                    // Any other first argument starts a new process with the "start" command and
                    // passes that argument along; this process does not wait for it.
                    RuntimeOption rt = new RuntimeOption { Argument = args[0], Command = "start" };
                    ProcessStartInfo proc = NCacheRuntimeEnvironment.GetEnvironment.GetLoaderServiceProcessInfo(rt);
                    var process = new Process { StartInfo = proc };
                    process.Start();
                }
          
            }
        }

        private static void Start()
        {
            // Nothing here sets this event, so WaitOne blocks indefinitely and OnStop is reached
            // only if the wait returns.
            ManualResetEvent resetEvent = new ManualResetEvent(false);
          
            s_loaderhost = new NLoaderHost();
            s_loaderhost.OnStart();

            AppUtil.LogEvent("NCacheSvc", "NCache execution daemon has started. ", EventLogEntryType.Information, 3, 1025);

            resetEvent.WaitOne();

            s_loaderhost.OnStop();
        }

        static Assembly GetAssembly(object sender, ResolveEventArgs args)
        {
            try
            {
                string location, assemblyFolder;
                // A null requesting assembly gives an empty location, which takes the else branch.
                location = args.RequestingAssembly?.Location ?? string.Empty;
                if (location.Contains($"ncache{System.IO.Path.DirectorySeparatorChar}deploy"))
                {
                    assemblyFolder = System.IO.Path.GetDirectoryName(location);
                }
                else
                {
                    location = Assembly.GetExecutingAssembly().Location;
                    // For an executable at X/bin/svc/app.exe, this walks svc, then bin, then X,
                    // and gives X/lib.
                    assemblyFolder = System.IO.Path.Combine(System.IO.Directory.GetParent(location).Parent
                        .Parent.FullName, "lib");
                }

                return Assembly.LoadFrom(System.IO.Path.Combine(assemblyFolder, new AssemblyName(args.Name).Name + ".dll"));
            }
            catch (Exception)
            {
                // Returning null lets the runtime report its normal load failure.
                return null;
            }

        }
    }
}
