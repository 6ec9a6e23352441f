using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Buffers.Managers.Models
{
    /// <summary>
    /// Represents transparent retry request with ability to timeout, cancel and call back.
    /// </summary>
    public class RetryRequest<T> where T : class
    {
        /// <summary>
        /// In minutes.
        /// </summary>
        private const int DEFAULT_WAIT_TIMESPAN_MIN = 3;

        private readonly T _target;
        private readonly Action<T> _retryCallback;
        private readonly TimeSpan _waitSpan;
        private readonly CancellationTokenSource _waitCancellation;
        private bool _cancelled;
        private bool _started;

        public T Target => _target;

        /// <summary>
        /// Create retry request
        /// </summary>
        /// <param name="retryCallback">Callback for retry</param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static RetryRequest<T> Create(T target, Action<T> retryCallback)
        {
            return new RetryRequest<T>(target, retryCallback);
        }

        /// <summary>
        /// Create retry request
        /// </summary>
        /// <param name="retryCallback">callback for retry</param>
        /// <param name="target"></param>
        /// <param name="waitSpan">timespan to wait before retry</param>
        /// <returns></returns>
        public static RetryRequest<T> Create(T target, Action<T> retryCallback, TimeSpan waitSpan)
        {
            return new RetryRequest<T>(target, retryCallback, waitSpan);
        }

        private RetryRequest(T target, Action<T> retryCallback)
            : this(target, retryCallback, TimeSpan.FromMinutes(DEFAULT_WAIT_TIMESPAN_MIN))
        {
        }

        private RetryRequest(T target, Action<T> retryCallback, TimeSpan waitSpan)
        {
            // Both arguments are required; a null raises ArgumentException, not
            // ArgumentNullException.
            _target = target ?? throw new ArgumentException($"{nameof(target)} cannot be null");
            _retryCallback = retryCallback ?? throw new ArgumentException($"{nameof(retryCallback)} cannot be null");
            _waitSpan = waitSpan;
            _waitCancellation = new CancellationTokenSource();
        }

        /// <summary>
        /// Starts the timer for retry
        /// </summary>
        public void Start()
        {
            if (_cancelled)
            {
                // A cancelled request cannot be started again; its token is already cancelled.
                throw new ObjectDisposedException(nameof(RetryRequest<T>));
            }

            // _started only marks that the timer was scheduled; it is not cleared when the
            // callback runs.
            _started = Task.Delay(_waitSpan, _waitCancellation.Token).ContinueWith(
                t =>
                {
                    // A cancelled wait skips the callback; otherwise it runs on a thread-pool
                    // thread, not the UI thread.
                    if (t.IsCanceled)
                    {
                        return;
                    }

                    _retryCallback(_target);
                }) != null;
        }

        /// <summary>
        /// Cancells retry request - stops the timer
        /// </summary>
        public void Cancel()
        {
            // Cancel before Start does nothing and leaves the request startable.
            if (!_started)
            {
                return;
            }

            _cancelled = true;

            try
            {
                // Exceptions from Cancel, such as from an already disposed source, are swallowed.
                _waitCancellation.Cancel();
            }
            catch
            {
                // ignored
            }
        }
    }
}
