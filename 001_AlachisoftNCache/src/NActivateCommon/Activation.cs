using System;

using Alachisoft.NCache.Common.Licensing;
using Alachisoft.NCache.Stubs.Licensing;

namespace Alachisoft.NCache.NActivateCommon
{
    /// <summary>
    /// Activates and deactivates this machine, online through the licence server or manually
    /// through request code URLs.
    /// </summary>
    public class Activation
    {
        /// <summary>
        /// The page that takes the request codes of the manual steps.
        /// </summary>
        public const string RequestUrl = "https://activation.example/request?code=";

        private ILogger _logger;

        public Activation(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Sends the activation data to the licence server; its reply is logged and returned in
        /// message.
        /// </summary>
        public void Activate(ActData data, ref string message)
        {
            message = LicenseServer.Send(data.LicenseProperties.Product.EvalExtension ? "evaluation extension" : "activation", data.ToRequestCode());
            _logger.Error(message);
        }

        /// <summary>
        /// Returns the URL that carries the activation request code built from the data.
        /// </summary>
        public string ManualActivateStep1(ActData data)
        {
            return RequestUrl + Uri.EscapeDataString(data.ToRequestCode());
        }

        /// <summary>
        /// Checks the auth code against the request that step 1 saved; a code that passes is
        /// stored with the data.
        /// </summary>
        public void ManualActivateStep2(string authCode, ActData data)
        {
            if (string.IsNullOrEmpty(data.LicenseProperties.UserInfo.LicenseKey))
            {
                _logger.Error("No saved activation request was found. Run step 1 of the manual activation (-m) first.");
                return;
            }
            if (!LicenseServer.Authorize(authCode, data.ToRequestCode()))
            {
                _logger.Error("The licence server refused the auth code.");
                return;
            }
            data.LicenseProperties.UserInfo.AuthCode = authCode;
            data.Save();
            _logger.Info("The machine is activated.");
        }

        /// <summary>
        /// Returns the URL that carries the deactivation request code built from the data.
        /// </summary>
        public string ManualDeactivate(ActData data)
        {
            return RequestUrl + Uri.EscapeDataString(data.ToRequestCode());
        }

        /// <summary>
        /// Sends the deactivation data to the licence server; its reply is logged.
        /// </summary>
        public void Deactivate(ActData data)
        {
            _logger.Error(LicenseServer.Send("deactivation", data.ToRequestCode()));
        }
    }
}
