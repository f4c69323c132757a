/*
 * Runs each queued task on its own new background thread. QueueTask enqueues the task and starts a
 * thread, and each thread dequeues one task in queue order and runs it. Inline execution is
 * refused. After Dispose, new tasks are dropped and waiting threads exit without running theirs.
 */
using System;
using Axis.Core.Contracts;

using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace AcsCore.MediaStreaming
{
    internal sealed class StreamingTaskScheduler : TaskScheduler, IDisposable
    {
        const string PoolName = "StreamPool";

        bool isDisposed;

        readonly ConcurrentQueue<Task> queuedTasks = new ConcurrentQueue<Task>();

        public void Dispose()
        {
            lock (syncRoot)
            {
                if (isDisposed)
                {
                    return;
                }

                isDisposed = true;
            }
        }

        protected override void QueueTask(Task task)
        {
            lock (syncRoot)
            {
                if (isDisposed)
                {
                    return;
                }
            }

            queuedTasks.Enqueue(task);
            // Each enqueue is followed by exactly one thread start, so every worker has a task to
            // dequeue, though not always the one queued just before it.
            StartThread();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Returning false means tasks never run on the calling thread.
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (syncRoot)
            {
                return queuedTasks.ToArray();
            }
        }

        void StartThread()
        {
            var thread = new Thread(WorkerThread)
            {
                IsBackground = true
            };

            // Names each thread after its managed id, for example "12_StreamPool".
            thread.Name = string.Format(
                CultureInfo.InvariantCulture, "{0}_{1}", thread.ManagedThreadId, PoolName);

            thread.Start();
        }

        void WorkerThread()
        {
            lock (syncRoot)
            {
                if (isDisposed)
                {
                    return;
                }
            }

            var success = queuedTasks.TryDequeue(out Task result);
            Asserter.Requires(success);

            TryExecuteTask(result);
        }

        readonly object syncRoot = new object();
    }
}
