/*
 * Adapts the tool output interface to a PowerShell cmdlet. Each formatted overload runs
 * string.Format first and passes the result to its plain-string twin, so a format string with more
 * placeholders than arguments throws FormatException before anything is written. Both error
 * overloads meet in the private WriteError, which wraps them in an ErrorRecord.
 */
using System;
using System.Management.Automation;

namespace Alachisoft.NCache.Automation.ToolsOutput
{
    /// <summary>
    /// Writes through a running cmdlet: lines as output objects, errors as non-terminating error
    /// records and warnings as warnings.
    /// </summary>
    public class PowerShellOutputConsole : IOutputConsole
    {
        private readonly PSCmdlet _cmdlet;

        public PowerShellOutputConsole(PSCmdlet cmdlet)
        {
            _cmdlet = cmdlet;
        }

        public void WriteLine(string text)
        {
            _cmdlet.WriteObject(text);
        }

        public void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(format, args));
        }

        public void WriteErrorLine(string text)
        {
            WriteError(new Exception(text), text);
        }

        public void WriteErrorLine(string format, params object[] args)
        {
            WriteErrorLine(string.Format(format, args));
        }

        public void WriteErrorLine(Exception exception)
        {
            WriteError(exception, exception.Message);
        }

        public void WriteWarning(string text)
        {
            _cmdlet.WriteWarning(text);
        }

        public void WriteWarning(string format, params object[] args)
        {
            WriteWarning(string.Format(format, args));
        }

        private void WriteError(Exception exception, string text)
        {
            // The error id is the exception's runtime type name. Text-only errors get "Exception",
            // while a passed TimeoutException gives "TimeoutException".
            ErrorRecord record = new ErrorRecord(exception, exception.GetType().Name, ErrorCategory.NotSpecified, null);
            // ErrorDetails sets the message PowerShell displays, so this text is what the user
            // sees in place of the exception's own message.
            record.ErrorDetails = new ErrorDetails(text);
            _cmdlet.WriteError(record);
        }
    }
}
