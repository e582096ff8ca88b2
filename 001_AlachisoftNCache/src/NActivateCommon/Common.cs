using System;
using System.Linq;

using Alachisoft.NCache.Stubs.Licensing;

namespace Alachisoft.NCache.NActivateCommon
{
    /// <summary>
    /// The messages, checks and evaluation calls of the activation program.
    /// </summary>
    public static class Common
    {
        public const string EMPTY_KEY_ERROR = "License key is not specified";
        public const string INVALID_KEY_ERROR = "Invalid license key. A license key has 24 characters.";
        public const string INVALID_EXTENSION_KEY_ERROR = "Invalid extension key. An extension key has 13 characters.";
        public const string EMPTY_ENVIRONMENT_ERROR = "Deployment environment name is not specified";
        public const string INVALID_ENVIRONMENT_ERROR = "Invalid deployment environment name. Use at most 50 letters, digits, '-', '_' or spaces.";
        public const string MANUAL_ONPREM_DEACTIVATION_MESSAGE = "Following is a \"Deactivation Request Code URL\" generated for this on-premises activation.";
        public const string MANUAL_CLOUD_DEACTIVATION_MESSAGE = "Following is a \"Deactivation Request Code URL\" generated for this cloud activation.";

        /// <summary>
        /// True for root on Unix and for an elevated administrator on Windows.
        /// </summary>
        public static bool IsAdmin()
        {
            return Environment.IsPrivilegedProcess;
        }

        /// <summary>
        /// An empty name is valid; else at most 50 letters, digits, '-', '_' or spaces.
        /// </summary>
        public static bool IsValidEnvironmentName(string name)
        {
            return string.IsNullOrEmpty(name) || (name.Length <= 50 && name.All(c => char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == ' '));
        }

        /// <summary>
        /// Sends the evaluation registration to the licence server and returns its reply.
        /// </summary>
        public static string RegisterNCacheEvaluation(string key, string email, string firstName, string lastName, string company, ActData data, bool updateMac)
        {
            string request = string.Format("key={0};email={1};name={2} {3};company={4};updateMac={5};data={6}", key, email, firstName, lastName, company, updateMac, data.ToRequestCode());
            return LicenseServer.Send("evaluation registration", request);
        }

        /// <summary>
        /// Sends the evaluation extension key to the licence server and returns its reply.
        /// </summary>
        public static string ExtendNCacheEvaluation(string key)
        {
            return LicenseServer.Send("evaluation extension", "key=" + key);
        }
    }
}
