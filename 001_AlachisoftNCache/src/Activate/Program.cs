/*
 * Entry point that hooks assembly resolution to NActivate.GetAssembly before running the tool with
 * the arguments.
 */
using System;

namespace Alachisoft.NCache.Activate
{
    class Program
    {
        static int Main(string[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(NActivate.GetAssembly);

            NActivate activate = new NActivate();
            return activate.Run(args);
        }
    }
}
