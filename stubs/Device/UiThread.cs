// Stand-in for the phone (the Xamarin.Forms platform) and its console: the phone's one UI thread,
// a SynchronizationContext loop that async code resumes on, and the bookkeeping that tells when the app is idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace HeadlessDevice
{
    public sealed class UiThread : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        private readonly Thread thread;
        private readonly Action<Exception> onError;
        private readonly Action afterDrain;
        private int operations;
        private bool busy;

        // onError gets what escapes a work item; afterDrain runs on the UI thread whenever the queue empties.
        public UiThread(Action<Exception> onError, Action afterDrain)
        {
            this.onError = onError;
            this.afterDrain = afterDrain;
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        // async void methods still running (started, not completed).
        public int Operations => Volatile.Read(ref operations);

        // Operations waiting for the user (a dialog, a file pick) count as idle.
        public Func<int> WaitingForUser { get; set; } = () => 0;

        public Func<int> HttpInFlight { get; set; } = () => 0;

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue((d, state));
                Monitor.PulseAll(queue);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
        }

        // Runs f on the UI thread and hands back its result (exceptions pass to the caller).
        public T Invoke<T>(Func<T> f)
        {
            T result = default;
            Send(_ => result = f(), null);
            return result;
        }

        public void Invoke(Action a) => Send(_ => a(), null);

        public bool IsIdle
        {
            get
            {
                lock (queue)
                {
                    if (queue.Count > 0 || busy)
                        return false;
                }
                return Operations <= WaitingForUser() && HttpInFlight() == 0;
            }
        }

        // Waits until the app has been idle for a short while, or the timeout passes; true when idle.
        public bool WaitIdle(TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            var calm = Stopwatch.StartNew();
            while (clock.Elapsed < timeout)
            {
                if (!IsIdle)
                    calm.Restart();
                else if (calm.ElapsedMilliseconds >= 60)
                    return true;
                Thread.Sleep(5);
            }
            return false;
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback d, object state) item;
                lock (queue)
                {
                    while (queue.Count == 0)
                        Monitor.Wait(queue);
                    item = queue.Dequeue();
                    busy = true;
                }
                Run(() => item.d(item.state));
                bool drained;
                lock (queue)
                    drained = queue.Count == 0;
                if (drained)
                    Run(afterDrain);
                lock (queue)
                    busy = false;
            }
        }

        private void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { onError(e); }
        }
    }
}
