// Stand-in for the licence server, which can't be had here. It refuses every activation,
// deactivation, evaluation registration or extension and authorisation code, always: no key,
// setting, date or class passes it.
namespace Alachisoft.NCache.Stubs.Licensing
{
    public static class LicenseServer
    {
        /// <summary>
        /// Sends a request (its kind and the data that goes with it) and returns the server's
        /// reply, which is always a refusal.
        /// </summary>
        public static string Send(string request, string data)
        {
            return "The licence server refused the " + request + " request.";
        }

        /// <summary>
        /// Checks an authorisation code against the request it answers; no code passes.
        /// </summary>
        public static bool Authorize(string authCode, string request)
        {
            return false;
        }
    }
}
