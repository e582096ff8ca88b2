// Stand-in for the product's event logging: each event is written as a line to standard output
// instead of to the system's event log, with the id of the process that logged it.
using System;
using System.Diagnostics;

namespace Alachisoft.NCache.Common
{
    public static class AppUtil
    {
        public static void LogEvent(string source, string message, EventLogEntryType type, int category, int eventId)
        {
            Console.WriteLine("{0} [{1}] process {2} {3} (category {4}, event {5}): {6}", DateTime.Now.ToString("s"), source, Environment.ProcessId, type, category, eventId, message);
        }
    }
}
