// Stand-in for the loader host, the server that runs the caches' loaders. It is not rebuilt here:
// it only records that it was started and stopped, so that the daemon's own code can run.
using System;

namespace Alachisoft.NCache.SocketServer
{
    public class NLoaderHost
    {
        public bool IsRunning { get; private set; }

        public void OnStart()
        {
            IsRunning = true;
            Console.WriteLine("Loader host started.");
        }

        public void OnStop()
        {
            IsRunning = false;
            Console.WriteLine("Loader host stopped.");
        }
    }
}
