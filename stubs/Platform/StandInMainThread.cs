// Phone platform stand-in: the phone's main thread, a loop that runs the work posted to it one item at a time.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Platform
{
    internal sealed class StandInMainThread : SynchronizationContext
    {
        private readonly Queue<Action> _work = new Queue<Action>();
        private Thread _thread;
        private bool _running;

        // The loop that runs now, if any.
        public static StandInMainThread Current { get; private set; }

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        public static void Run(Func<Task> main)
        {
            var loop = new StandInMainThread { _thread = Thread.CurrentThread, _running = true };
            var previous = SynchronizationContext.Current;
            Current = loop;
            SetSynchronizationContext(loop);
            try
            {
                var task = main();
                task.ContinueWith(_ => loop.Post(state => loop._running = false, null), TaskScheduler.Default);
                while (true)
                {
                    Action work;
                    lock (loop._work)
                    {
                        while (loop._work.Count == 0 && loop._running)
                        {
                            Monitor.Wait(loop._work);
                        }

                        if (!loop._running)
                        {
                            break;
                        }

                        work = loop._work.Dequeue();
                    }

                    work();
                }

                task.GetAwaiter().GetResult();
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        // Work posted once the loop has ended runs on the thread pool, as nothing pumps it any more.
        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (_work)
            {
                if (_running)
                {
                    _work.Enqueue(() => callback(state));
                    Monitor.Pulse(_work);
                    return;
                }
            }

            ThreadPool.QueueUserWorkItem(_ => callback(state));
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
