/*
 * Coordinates connection tasks through a list of started tasks and a queue of pending ones. Every
 * method is synchronized on the class type. Starting a single task clears the queue and cancels
 * tracked tasks on the same medium before starting the new one. Starting a list cancels, refills
 * the queue and then runs the queued tasks one after another, with each task's completion
 * continuation dequeuing the next. Cancelling prunes completed entries and cancels, waits on and
 * drops those bound to the given medium.
 */
using IxvoNix.Connect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO
{
    public static class ConnectionTaskManager
    {
        /// <summary>
        /// Started tasks. Entries leave only through CancelTasks, either because they completed or
        /// because their medium is being cancelled.
        /// </summary>
        private static List<ConnectionTask> connectionTasks = new List<ConnectionTask>();
        /// <summary>
        /// Pending tasks for sequential execution. Every start request clears it.
        /// </summary>
        private static Queue<ConnectionTask> tasksQueue = new Queue<ConnectionTask>();
        

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool IsSlotAvailable()
        {
            // Only status Running blocks a slot; a task that is merely Created or WaitingToRun
            // does not count.
            var running = connectionTasks.Where(t => t.task.Status == TaskStatus.Running);
            var queue = tasksQueue.Where(t => t.task.Status == TaskStatus.Running);
            return running.Count() <= 0 && queue.Count() <= 0;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void StartConnectionTask()
        {
            // An empty queue ends the chain begun by StartConnectionTasks.
            if (tasksQueue.Count <= 0)
            {
                return;
            }

            ConnectionTask task = tasksQueue.Dequeue();
            // Null entries and tasks that have already been started are skipped by recursing to
            // the next queued item.
            if (task?.task.Status != TaskStatus.Created)
            {
                StartConnectionTask();
                return;
            }
            // An unusable medium stops the chain: this task is dropped, the medium disposed, and
            // the remaining queued tasks are not started by this call.
            if (task.medium?.IsViable() != true)
            {
                Reporter.Log(null, Reporter.TYPE.ERROR, "Error while trying to open new connection task, medium was null, task: " + task.ToString());
                task.medium?.Dispose();
                return;
            }

            connectionTasks.Add(task);
            task.task.Start(); 
            // The continuation runs whether the task completes, faults or is cancelled, so the
            // next queued task is tried in each case. It re-enters this method under the class
            // lock.
            task.task.ContinueWith((t) => { 
                StartConnectionTask();
            });
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void StartConnectionTask (Action action, CancellationTokenSource cts, TaskCreationOptions options, IConnectionMedium _medium)
        {
            // A null medium is only reported as a status error; the task is still created and
            // started.
            if (_medium == null)
            {
                Reporter.Status(null, Reporter.STATUS.ERROR, "Error while trying to open new connection task, medium was null, action:" + action.ToString());
            }
            // With the queue emptied, a running chain finds nothing to dequeue when its current
            // task's continuation fires.
            tasksQueue.Clear();
            // Cancels and waits on each tracked task using the same medium before the new one
            // starts.
            CancelTasks(_medium);

            ConnectionTask task = new ConnectionTask(action, cts, options, _medium);
            connectionTasks.Add(task);
            task.task.Start();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void StartConnectionTask(Task t, CancellationTokenSource cts, IConnectionMedium _medium)
        {
            if (_medium == null)
            {
                Reporter.Status(null, Reporter.STATUS.ERROR, "Error while trying to open new connection task, medium was null, task: " + t.ToString());
            }

            tasksQueue.Clear();
            CancelTasks(_medium);
            
            ConnectionTask task = new ConnectionTask(t, cts, _medium);
            connectionTasks.Add(task);
            task.task.Start();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void StartConnectionTasks(List<Task> queue, CancellationTokenSource cts, IConnectionMedium _medium)
        {
            // Unlike the single-task overloads, a null medium aborts this call.
            if (_medium == null)
            {
                Reporter.Log(null, Reporter.TYPE.ERROR, "Error while trying to open new connection task, medium was null");
                return;
            }

            // All new queued tasks share one cancellation source and medium, so cancelling that
            // source stops the whole remaining sequence.
            CancelTasks(_medium);
            tasksQueue.Clear();
            queue.ForEach(t =>
            {
                tasksQueue.Enqueue(new ConnectionTask(t, cts, _medium));
            });

            // Starts the first queued task; the rest follow through continuations.
            StartConnectionTask();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void CancelTasks()
        {
            // ToList snapshots the distinct media, because the per-medium overload removes entries
            // from connectionTasks while this loops.
            connectionTasks.Select(t => t.medium).Distinct().ToList().ForEach(m =>
            {
                CancelTasks(m);
            });
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void CancelTasks(IConnectionMedium _medium)
        {
            // Iterates backwards so that RemoveAt does not shift entries that are still to be
            // visited.
            for (int i = connectionTasks.Count - 1; i >= 0; i--)
            {
                // Completed tasks are pruned whatever their medium. Faulted or cancelled ones are
                // removed only when their medium matches.
                if (connectionTasks[i].task.Status == TaskStatus.RanToCompletion)
                {
                    connectionTasks.RemoveAt(i); 
                }
                else if (connectionTasks[i].medium == _medium)
                {
                    try
                    {
                        connectionTasks[i].ctSource.Cancel();
                        // Blocks for up to about a second per task while holding the class lock.
                        connectionTasks[i].Wait();
                    }
                    catch (OperationCanceledException)
                    { }
                    catch (AggregateException) 
                    { }
                    catch (Exception)
                    { }
                    finally
                    {
                        // Runs even when cancelling or waiting throws, so the entry never stays
                        // tracked after a cancel attempt.
                        connectionTasks.RemoveAt(i);
                    }
                }
            }
        }
    }
}
