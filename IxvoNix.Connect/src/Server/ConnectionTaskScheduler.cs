using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Models;

namespace IxvoNix.Connect.Server
{
    /// <summary>
    /// Runs one medium's tasks one at a time on the thread pool. Among waiting tasks the one whose
    /// request has the highest priority runs first, then the oldest.
    /// </summary>
    public class ConnectionTaskScheduler : TaskScheduler
    {
        private readonly LinkedList<Task> _tasks = new LinkedList<Task>();
        private bool _running;

        public override int MaximumConcurrencyLevel => 1;

        protected override void QueueTask(Task task)
        {
            lock (_tasks)
            {
                _tasks.AddLast(task);

                if (_running)
                {
                    return;
                }

                _running = true;
            }

            ThreadPool.UnsafeQueueUserWorkItem(_ => RunTasks(), null);
        }

        private void RunTasks()
        {
            while (true)
            {
                Task next;

                lock (_tasks)
                {
                    if (_tasks.Count == 0)
                    {
                        _running = false;
                        return;
                    }

                    next = _tasks.MaxBy(GetRank);
                    _tasks.Remove(next);
                }

                TryExecuteTask(next);
            }
        }

        private static int GetRank(Task task)
        {
            switch ((task.AsyncState as Request)?.Priority)
            {
                case PRIORITY.HIGH:
                    return 2;
                case PRIORITY.LOW:
                    return 0;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Tasks never run inline, so the medium is never used by two threads at once.
        /// </summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (_tasks)
            {
                return _tasks.ToArray();
            }
        }
    }
}
