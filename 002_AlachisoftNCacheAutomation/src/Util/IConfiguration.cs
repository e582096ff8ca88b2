namespace Alachisoft.NCache.Automation.Util
{
    /// <summary>
    /// What a cmdlet offers to the command-line path: its properties are filled from the
    /// arguments, then its parameters are checked.
    /// </summary>
    public interface IConfiguration
    {
        void InitializeCommandLinePrameters(string[] args);

        bool ValidateParameters();
    }
}
