using System;


namespace Alachisoft.NCache.NActivate.CommandLineUtility
{
    internal class CommandLineArguments
    {
        /// <summary>
        /// Initializes a new instance of the CommandLineArguments class.
        /// </summary>
        /// <param name="args">Command Line Arguments.</param>
        internal CommandLineArguments(string[] args)
        {

            // A null or empty argument array is rejected as soon as this object is constructed.
            if (args == null || args.Length == 0)
            {
                throw new Exception("Invalid Command Line Arguments!");
            }
        }

    }
}
