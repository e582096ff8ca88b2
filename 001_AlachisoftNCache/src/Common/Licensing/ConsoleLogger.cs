using System;

namespace Alachisoft.NCache.Common.Licensing
{
    /// <summary>
    /// Writes the licensing messages to the console.
    /// </summary>
    public class ConsoleLogger : ILogger
    {
        public void Info(string message)
        {
            Console.WriteLine(message);
        }

        public void Error(string message)
        {
            Console.WriteLine("Error: " + message);
        }
    }
}
