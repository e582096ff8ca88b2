/*
 * Prints the activation program's header and its command-line help to standard output. PrintLogo
 * writes the program name with an assembly version and then a blank line. PrintUsage writes one
 * fixed block of text. Neither reads any arguments, so the caller decides when each is shown.
 */
using System;
using System.Reflection;

namespace Alachisoft.NCache.NActivateCommon
{
    /// <summary>
    /// The logo and the usage text of the activation program.
    /// </summary>
    public static class Helper
    {
        public static void PrintLogo()
        {
            // GetExecutingAssembly is the assembly that holds Helper, so if Helper is built into a
            // shared library, the version printed is that library's version. Version.ToString
            // joins its parts with dots.
            Console.WriteLine("NActivate - Activation Utility Version " + Assembly.GetExecutingAssembly().GetName().Version);
            // The empty line separates the logo from the output that follows it.
            Console.WriteLine();
        }

        public static void PrintUsage()
        {
            // The verbatim string keeps its line breaks and leading spaces, so the columns appear
            // exactly as laid out here, and any double quote inside it must be written twice. The
            // key lengths it states (24, and 13 for an extension) match the error texts in Common,
            // so a change to one belongs in the other.
            Console.WriteLine(
@"Usage: NActivate -k <key> -f <first name> -l <last name> -e <email> -v <environment> [option[...]]
       NActivate -m ...                  (manual activation, step 1)
       NActivate -auth <code>            (manual activation, step 2)
       NActivate -d [-m] -k <key>        (deactivation)
       NActivate -RegisterNCacheForEvaluation -EvaluationKey|-ExtentionKey -k <key> [-e <email>] [option[...]]

  -k, /k                             Licence key: 24 characters, 13 for an extension (-ext).
  -f, /f                             First name.
  -l, /l                             Last name.
  -e, /e                             Email address.
  -comp, -company, /comp, /company   Company.
  -a, /a                             Installation path.
  -city, /city                       City.
  -s, /s                             State.
  -c, -country, /c, /country         Country.
  -z, /z                             Zip code.
  -p, /p                             Phone.
  -v, -environment, /v, /environment Deployment environment name (letters, digits, '-', '_', ' ').
  -clients, -n, /clients, /n         Number of client CPUs.
  -mac, /mac                         MAC address to use in place of this machine's.
  -r, /r                             Reactivate.
  -ar, /ar                           Automatic renewal (prints no logo).
  -m, /m                             Manual: print a request code URL instead of sending.
  -ext, /ext                         Evaluation extension.
  -auth, /auth                       Auth code of manual activation, step 2.
  -d, /d                             Deactivate.
  -i, /i                             Ignore a virtual machine (skips the administrator check).
  -log, /log                         Write the activation data to a log file instead of sending it.
  -nologo, /nologo                   Print no logo.
  -h, -?, /?                         Print this help.

  -RegisterNCacheForEvaluation       Register for evaluation (must be the first argument), with:
  -EvaluationKey                     The key (-k) is an evaluation key; needs -e.
  -ExtentionKey                      The key (-k) is an evaluation extension key.
  -UpdateMac, -NotUpdateMac          Update (or not) the machine's MAC address with the registration.
  -k, -e, -f, -l, -comp, -company    Key, email, first name, last name and company, as above.");
        }
    }
}
