/*
 * Drives the activation program's jobs in this process through NActivate.Run and checks its exit
 * code, what it printed and what it saved. Each test points the data folder variable at a new
 * temporary folder, so saved activation data starts empty and is removed afterwards. Run captures
 * the console for one job, and Good supplies a full set of valid user switches that a test can
 * extend or override. Several tests run one job that saves data and then a second job that reads
 * it, so the order of steps inside a test matters.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Alachisoft.NCache.Activate;
using Alachisoft.NCache.NActivateCommon;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the activation program's jobs through NActivate.Run, as Main joins it, with the saved
    /// data in a fresh folder.
    /// </summary>
    public class ActivationTests : IDisposable
    {
        /// <summary>
        /// License key passed by Good and expected back in the saved data; a 20-character key is
        /// refused as invalid, so the length of this value matters.
        /// </summary>
        private const string Key = "ABCDEFGHIJKLMNOPQRSTUVWX";
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own folder name.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "nactivate-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can put back whatever value the variable had before, null included.
        /// </summary>
        private readonly string _oldFolder = Environment.GetEnvironmentVariable(ActData.DataFolderVariable);

        public ActivationTests()
        {
            // Must be set before any Run, because ActData reads and writes its saved data under
            // the folder this variable names.
            Environment.SetEnvironmentVariable(ActData.DataFolderVariable, _folder);
        }

        public void Dispose()
        {
            // The variable is restored before the delete, so a failing delete still leaves the old
            // value for later tests.
            Environment.SetEnvironmentVariable(ActData.DataFolderVariable, _oldFolder);
            // The folder exists only if some job saved data; the recursive delete also removes
            // files such as the -log output.
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        /// <summary>
        /// Returns the job's exit code and, through output, everything it printed while Console.Out
        /// was redirected.
        /// </summary>
        private static int Run(out string output, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            // Console.Out is process-wide, so this capture relies on tests not running in
            // parallel.
            Console.SetOut(writer);
            try
            {
                return new NActivate().Run(args);
            }
            finally
            {
                // The finally block puts the real console back even when Run throws; output is
                // then read from the writer.
                Console.SetOut(console);
                output = writer.ToString();
            }
        }

        private static string[] Good(params string[] more)
        {
            // The extra switches are appended after these, and the bad-input cases expect the
            // later value of a repeated switch to take effect, for example "-f" followed by ""
            // giving "First Name is not specified".
            string[] args = { "-k", Key, "-f", "John", "-l", "Smith", "-e", "john@example.com", "-v", "Production" };
            string[] all = new string[args.Length + more.Length];
            args.CopyTo(all, 0);
            more.CopyTo(all, args.Length);
            return all;
        }

        private static void StoreAuthCode()
        {
            // CreateActivationData(null) loads the data saved in the folder; an auth code stored
            // here is the precondition for deactivation.
            ActData data = ActData.CreateActivationData(null);
            data.LicenseProperties.UserInfo.AuthCode = "AUTH-1234";
            data.Save();
        }

        [Theory]
        [InlineData("-h")]
        [InlineData("-?")]
        [InlineData("/?")]
        public void A1_UsageNamesEverySwitch(string help)
        {
            // Each help form exits with 0, and the usage text starts with the program name.
            Assert.Equal(0, Run(out string output, help));
            Assert.StartsWith("NActivate", output);
            foreach (string option in new[] { "-k", "-f", "-l", "-e", "-comp", "-company", "-a", "-city", "-s", "-c", "-country", "-z", "-p", "-d", "-nologo", "-r", "-ar", "-auth", "-m", "-ext", "-mac", "-environment", "-v", "-clients", "-n", "-i", "-log", "-RegisterNCacheForEvaluation", "-EvaluationKey", "-ExtentionKey", "-UpdateMac", "-NotUpdateMac" })
            {
                // The switch must be preceded by whitespace and followed by a comma, a pipe or
                // whitespace, so "-c" is not satisfied by " -comp", where the next character is
                // "o".
                Assert.Matches(@"\s" + Regex.Escape(option) + @"[,|\s]", output);
            }
        }

        [Fact]
        public void A2_OnlineActivationIsRefused()
        {
            // A complete online activation is refused by the server but still exits with 0; only
            // bad input returns -1.
            Assert.Equal(0, Run(out string output, Good("-comp", "Acme", "-clients", "8", "-mac", "AA-BB", "-r")));
            Assert.Contains("The licence server refused the activation request.", output);
        }

        [Fact]
        public void A3_ManualStep1PrintsTheRequestUrlAndSavesTheData()
        {
            Assert.Equal(0, Run(out string output, Good("-m")));
            // The request code is whatever follows RequestUrl up to the end of the output.
            int at = output.IndexOf(Activation.RequestUrl);
            // After trimming, the code is URL-unescaped and then base64-decoded into JSON text
            // that carries the license key.
            string code = Uri.UnescapeDataString(output.Substring(at + Activation.RequestUrl.Length).Trim());
            Assert.Contains("\"LicenseKey\":\"" + Key + "\"", Encoding.UTF8.GetString(Convert.FromBase64String(code)));
            // Step 1 saves the key so that step 2 (-auth) can use it later.
            Assert.Equal(Key, ActData.CreateActivationData(null).LicenseProperties.UserInfo.LicenseKey);

            // With -ext, a 13-character key and no -v, the manual step prints an evaluation
            // extension URL instead.
            Assert.Equal(0, Run(out output, "-k", "ABCDEFGHIJKLM", "-f", "John", "-l", "Smith", "-e", "john@example.com", "-m", "-ext"));
            Assert.Contains("Evaluation Extension Request Code URL", output);
        }

        [Fact]
        public void A4_ManualStep2RefusesTheCode()
        {
            // The manual step 1 runs first, so saved data exists before -auth is given.
            Run(out _, Good("-m"));
            Assert.Equal(0, Run(out string output, "-auth", "SOME-CODE"));
            Assert.Contains("The licence server refused the auth code.", output);
            // A refused auth code is not written into the saved data.
            Assert.Null(ActData.CreateActivationData(null).LicenseProperties.UserInfo.AuthCode);
        }

        [Fact]
        public void A5_OnlineDeactivationNeedsAnAuthCodeAndIsRefused()
        {
            // With no stored auth code, deactivation fails with -1, and -nologo leaves the output
            // completely empty.
            Assert.Equal(-1, Run(out string output, "-d", "-nologo", "-k", Key));
            Assert.Equal(string.Empty, output);

            StoreAuthCode();
            // Once a code is stored, the request is sent and refused, and the job exits with 0.
            Assert.Equal(0, Run(out output, "-d", "-k", Key));
            Assert.Contains("The licence server refused the deactivation request.", output);
        }

        [Fact]
        public void A6_ManualDeactivationPrintsTheRequestUrl()
        {
            StoreAuthCode();
            Assert.Equal(0, Run(out string output, "-d", "-m", "-k", Key));
            Assert.Contains(Common.MANUAL_ONPREM_DEACTIVATION_MESSAGE, output);
            Assert.Contains(Activation.RequestUrl, output);
            // Manual deactivation saves the key as DeactivateCode.
            Assert.Equal(Key, ActData.CreateActivationData(null).LicenseProperties.UserInfo.DeactivateCode);
        }

        [Fact]
        public void A7_LogWritesTheDataAsText()
        {
            Assert.Equal(0, Run(out string output, "-log", "-k", Key, "-f", "John", "-l", "Smith", "-e", "john@example.com", "-v", "Production"));
            Assert.Contains("Activation data is successfully logged.", output);
            Assert.DoesNotContain("refused", output);
            // The log goes to activation-data.log in the data folder as "Property.Path: value"
            // lines.
            Assert.Contains("UserInfo.FirstName: John", File.ReadAllText(Path.Combine(_folder, "activation-data.log")));
        }

        [Fact]
        public void A8_EvaluationRegistrationSavesTheUserAndIsRefused()
        {
            // Evaluation registration needs both an email and a key; each missing one is reported
            // with -1.
            Assert.Equal(-1, Run(out string output, "-RegisterNCacheForEvaluation", "-EvaluationKey", "-k", "EVAL-1"));
            Assert.Contains("Email must be specified", output);
            Assert.Equal(-1, Run(out output, "-RegisterNCacheForEvaluation", "-EvaluationKey", "-e", "jane@example.com"));
            Assert.Contains("Atleast one key", output);

            Assert.Equal(0, Run(out output, "-RegisterNCacheForEvaluation", "-EvaluationKey", "-k", "EVAL-1", "-e", "jane@example.com", "-f", "Jane", "-UpdateMac"));
            Assert.Contains("The licence server refused the evaluation registration request.", output);
            // TrialKey is saved before the server refuses the registration.
            Assert.Equal("EVAL-1", ActData.CreateActivationData(null).LicenseProperties.UserInfo.TrialKey);
        }

        [Fact]
        public void A9_EvaluationExtensionIsRefused()
        {
            // An evaluation extension needs only the key.
            Assert.Equal(0, Run(out string output, "-RegisterNCacheForEvaluation", "-ExtentionKey", "-k", "EXT-1"));
            Assert.Contains("The licence server refused the evaluation extension request.", output);
        }

        [Theory]
        [InlineData("-f", "", "First Name is not specified")]
        [InlineData("-l", "", "Last Name is not specified")]
        [InlineData("-e", "", "Email is not specified")]
        [InlineData("-e", "johnexample.com", "Invalid email address supplied")]
        [InlineData("-e", "@example.com", "Invalid email address supplied")]
        [InlineData("-e", "john@", "Invalid email address supplied")]
        [InlineData("-e", "a@b@c", "Invalid email address supplied")]
        [InlineData("-k", "", Common.EMPTY_KEY_ERROR)]
        [InlineData("-k", "ABCDEFGHIJKLMNOPQRST", Common.INVALID_KEY_ERROR)]
        [InlineData("-v", "", Common.EMPTY_ENVIRONMENT_ERROR)]
        [InlineData("-v", "Prod/1", Common.INVALID_ENVIRONMENT_ERROR)]
        [InlineData("-clients", "abc", "Client Cpus must be a valid integer.")]
        public void BadInputIsReportedBeforeAnythingIsSent(string option, string value, string message)
        {
            // "-clients 4" is valid, so the appended option is the only fault; the -1 result and
            // the absence of "refused" show that nothing was sent.
            Assert.Equal(-1, Run(out string output, Good("-clients", "4", option, value)));
            Assert.Contains(message, output);
            Assert.DoesNotContain("refused", output);
        }

        [Theory]
        [InlineData("activation", "-e", "a@b")]
        [InlineData("activation", "-v", "Pre-prod_2 EU")]
        [InlineData("activation", "-clients", "16")]
        [InlineData("evaluation extension", "-k", "ABCDEFGHIJKLM", "-v", "", "-ext")]
        public void GoodInputReachesTheLicenceServer(string request, params string[] changes)
        {
            // In the last case "-v" is emptied, and -ext with a 13-character key is still
            // accepted; the request name appears in the refusal message.
            Assert.Equal(0, Run(out string output, Good(changes)));
            Assert.Contains("The licence server refused the " + request + " request.", output);
        }
    }
}
