using System;

namespace IXVONIX
{
    /// <summary>
    /// Where the web services are. The addresses stay as written in the pages; when the setting
    /// IXVONIX_WEBSERVICES_URL (an environment variable, e.g. http://127.0.0.1:5080/) is set, each
    /// address keeps its path and query and goes to that base instead, such as the loopback
    /// stand-in stubs/WebServices.
    /// </summary>
    public static class ServiceAddress
    {
        public static string Of(string address)
        {
            string setting = Environment.GetEnvironmentVariable("IXVONIX_WEBSERVICES_URL");
            if (string.IsNullOrEmpty(setting)) return address;
            return new Uri(new Uri(setting), new Uri(address).PathAndQuery).AbsoluteUri;
        }
    }
}
