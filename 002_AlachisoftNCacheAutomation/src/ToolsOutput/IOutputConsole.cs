using System;

namespace Alachisoft.NCache.Automation.ToolsOutput
{
    /// <summary>
    /// Where a tool writes its output: the PowerShell pipeline or the console.
    /// </summary>
    public interface IOutputConsole
    {
        void WriteLine(string text);

        void WriteLine(string format, params object[] args);

        void WriteErrorLine(string text);

        void WriteErrorLine(string format, params object[] args);

        void WriteErrorLine(Exception exception);

        void WriteWarning(string text);

        void WriteWarning(string format, params object[] args);
    }
}
