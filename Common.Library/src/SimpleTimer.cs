using System;
using System.Threading;

namespace Common.Library
{
    /// <summary>
    /// A one-shot delay: Start runs the action once after the interval, and starting again before
    /// it fires begins the wait anew. The action runs on the synchronization context the timer was
    /// created on (the UI thread for a view model), or on a pool thread when there is none.
    /// </summary>
    public class SimpleTimer
    {
        private readonly Action _action;
        private readonly int _intervalMs;
        private readonly SynchronizationContext _context;
        private readonly Timer _timer;

        public SimpleTimer(Action action, int intervalMs)
        {
            _action = action;
            _intervalMs = intervalMs;
            _context = SynchronizationContext.Current;
            _timer = new Timer(_ => Fire(), null, Timeout.Infinite, Timeout.Infinite);
        }

        public void Start()
        {
            _timer.Change(_intervalMs, Timeout.Infinite);
        }

        private void Fire()
        {
            if (_context != null)
            {
                _context.Post(_ => _action(), null);
            }
            else
            {
                _action();
            }
        }
    }
}
