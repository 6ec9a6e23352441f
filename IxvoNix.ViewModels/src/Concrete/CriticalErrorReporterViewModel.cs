/*
 * Checks once, at construction, whether the internet is reachable by pinging a fixed host, and
 * holds a ShouldSend flag that callers can set.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using System.Net.NetworkInformation;

namespace IxvoNix.ViewModels.Concrete
{
    public class CriticalErrorReporterViewModel : ViewModelBase
    {
        public bool CanAccessInternet { get; }

        public bool ShouldSend { get; set; }


        /// <summary>
        /// The ping runs synchronously here, so construction can block for up to the 500 ms
        /// timeout.
        /// </summary>
        public CriticalErrorReporterViewModel() => CanAccessInternet = CheckForInternetAccess();


        //
        // Check for internet access with a ping on google.com
        //

        private bool CheckForInternetAccess()
        {
            try
            {
                using (var ping = new Ping())
                {
                    // Sends a 32-byte zero buffer; any non-success status, such as TimedOut, gives
                    // false.
                    var reply = ping.Send(CHECK_ACCESS_TARGET, CHECK_ACCESS_TIMEOUT, new byte[32], new PingOptions());
                    return reply.Status == IPStatus.Success;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions, such as a host that cannot be resolved, are logged and treated as no
                // access.
                Reporter.LogError("In CriticalErrorReporterViewModel in CheckForInternetAccess failed to ping target address", ex);
                return false;
            }
        }

        private const string CHECK_ACCESS_TARGET = "google.com";
        private const int CHECK_ACCESS_TIMEOUT = 500; // MS
    }
}
