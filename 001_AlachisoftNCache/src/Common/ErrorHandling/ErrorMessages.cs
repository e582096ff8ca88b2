namespace Alachisoft.NCache.Common.ErrorHandling
{
    /// <summary>
    /// The texts of the error codes that the tools print.
    /// </summary>
    public static class ErrorMessages
    {
        public static string GetErrorMessage(int errorCode)
        {
            switch (errorCode)
            {
                case 15003:
                    return "The activation data could not be read or written. Check that its folder can be accessed.";
                default:
                    return "Error " + errorCode + ".";
            }
        }
    }
}
