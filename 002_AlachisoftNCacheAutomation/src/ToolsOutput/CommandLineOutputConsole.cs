/*
 * Implements IOutputConsole on the process console: WriteLine goes to standard output, and every
 * error and warning goes to standard error.
 */
using System;

namespace Alachisoft.NCache.Automation.ToolsOutput
{
    /// <summary>
    /// Writes to the console: lines to standard output, errors and warnings to standard error.
    /// </summary>
    public class CommandLineOutputConsole : IOutputConsole
    {
        public void WriteLine(string text)
        {
            Console.WriteLine(text);
        }

        public void WriteLine(string format, params object[] args)
        {
            // The single-string overloads print braces as they are, while these format overloads
            // treat them as placeholders.
            Console.WriteLine(format, args);
        }

        public void WriteErrorLine(string text)
        {
            Console.Error.WriteLine(text);
        }

        public void WriteErrorLine(string format, params object[] args)
        {
            Console.Error.WriteLine(format, args);
        }

        public void WriteErrorLine(Exception exception)
        {
            // Only the message is written, with no stack trace or inner exceptions.
            Console.Error.WriteLine(exception.Message);
        }

        public void WriteWarning(string text)
        {
            Console.Error.WriteLine("Warning: " + text);
        }

        public void WriteWarning(string format, params object[] args)
        {
            // Formats first, then reuses WriteWarning, so both overloads share the one prefix.
            WriteWarning(string.Format(format, args));
        }
    }
}
