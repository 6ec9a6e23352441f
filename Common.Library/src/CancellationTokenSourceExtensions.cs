using System;
using System.Threading;

namespace Common.Library
{
    /// <summary>
    /// Cancelling that never throws, for token sources that may be missing or already disposed.
    /// </summary>
    public static class CancellationTokenSourceExtensions
    {
        /// <summary>
        /// Cancels the source; a null or disposed source is left alone.
        /// </summary>
        public static void TryCancel(this CancellationTokenSource source)
        {
            try
            {
                source?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
