using System;
using System.Resources;


using Alachisoft.NCache.NActivateCommon;
using Alachisoft.NCache.Common;

namespace Alachisoft.NCache.Activate
{
    class Program
    {
        static void Main(string[] args)
        {
            // The resolver is attached before any licensing type is used, so dependent assemblies
            // can be found from the install layout.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(Alachisoft.NCache.Common.Util.AssemblyResolveEventHandler.DeployAssemblyHandler);

            NActivate activate = new NActivate();
            activate.Run(args);
        }
    }
}
