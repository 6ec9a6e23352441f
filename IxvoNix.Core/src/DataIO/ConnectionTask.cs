/*
 * Bundles a task with its cancellation source and the connection medium it uses, so that work can
 * be cancelled and awaited per medium. The first constructor builds an unstarted task bound to the
 * source's token. The second wraps a task supplied by the caller. Wait polls every 15 ms for up to
 * 1000 ms until the task completes. It logs an error if that polling faults and does not throw.
 */
using Common.Library;
using IxvoNix.Connect;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO
{
    public class ConnectionTask
    {
        public Task task;
        public CancellationTokenSource ctSource;
        public IConnectionMedium medium;

        public ConnectionTask(Action action, CancellationTokenSource cancellationTokenSource, TaskCreationOptions options, IConnectionMedium _medium)
        {
            ctSource = cancellationTokenSource;
            task = new Task(action, ctSource.Token, options);
            medium = _medium;
        }

        public ConnectionTask(Task _task, CancellationTokenSource cancellationTokenSource, IConnectionMedium _medium)
        {
            task = _task;
            ctSource = cancellationTokenSource;
            medium = _medium;
        }

        internal void Wait()
        {
            Task force_wait = Task.Run(async () =>
            {
                await Awaiter.WaitWhile(IsTaskRunning, Delay_ms: 15, Timeout_ms: 1000);
            });

            // The empty continuation absorbs a fault in the polling task, so Wait returns instead
            // of throwing AggregateException; the status is inspected afterwards.
            force_wait.ContinueWith(t => { }).Wait();
            if (force_wait.Status == TaskStatus.Faulted)
            {
                Reporter.Log(this, Reporter.TYPE.ERROR, "Connection task:Wait, Port did not close in 1000 ms"); 
            }
        }

        private bool IsTaskRunning()
        {
            // A null task yields true here, so it counts as still running and Wait polls until its
            // timeout.
            return task?.IsCompleted != true;
        }
    }
}
