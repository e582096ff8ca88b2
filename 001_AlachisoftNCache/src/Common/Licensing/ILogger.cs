namespace Alachisoft.NCache.Common.Licensing
{
    /// <summary>
    /// Receives the messages of the licensing classes.
    /// </summary>
    public interface ILogger
    {
        void Info(string message);

        void Error(string message);
    }
}
