// Stand-in for Android's main looper: one UI thread running queued work, with a
// SynchronizationContext that is current there. Part of the Android stand-in, used by the host
// (stubs/Device, tests) to run actions on the UI thread and wait until the app is idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.Host
{
    public static class UiThread
    {
        private static readonly object Gate = new object();
        private static readonly Queue<Action> Queue = new Queue<Action>();
        private static readonly List<Exception> CrashList = new List<Exception>();
        private static Thread _thread;
        private static bool _running;
        private static int _operations;
        private static long _lastBusy = Stopwatch.GetTimestamp();

        /// <summary>The UI thread's context: Post queues, Send runs and waits (inline on the UI thread).</summary>
        public static SynchronizationContext Context { get; } = new LooperContext();

        public static bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>Exceptions that escaped UI work (on a phone they end the app), oldest first.</summary>
        public static IReadOnlyList<Exception> Crashes
        {
            get
            {
                lock (Gate)
                {
                    return CrashList.ToArray();
                }
            }
        }

        /// <summary>Queues an action after the work already queued.</summary>
        public static void Post(Action action)
        {
            lock (Gate)
            {
                EnsureStarted();
                Queue.Enqueue(action);
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>Runs an action on the UI thread and waits for it; its exception is rethrown here.</summary>
        public static void Run(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            error?.Throw();
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default;
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Counts work the app awaits outside the queue (async void methods on this context,
        /// page loads, web requests): the app is not idle while any is open.
        /// </summary>
        public static void BeginWork()
        {
            Interlocked.Increment(ref _operations);
        }

        public static void EndWork()
        {
            Interlocked.Decrement(ref _operations);
            lock (Gate)
            {
                _lastBusy = Stopwatch.GetTimestamp();
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>
        /// Waits until nothing is queued or running, no progress dialog is on top, no counted work is
        /// open (or the open work waits for the user: a dialog other than a progress dialog is shown),
        /// and this has held for a short settle time. Returns false when the timeout passes first.
        /// </summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            var settle = TimeSpan.FromMilliseconds(100);
            var deadline = Stopwatch.GetTimestamp() + (long)(timeout.TotalSeconds * Stopwatch.Frequency);
            lock (Gate)
            {
                while (true)
                {
                    var now = Stopwatch.GetTimestamp();
                    var quiet = Queue.Count == 0 && !_running && !(Phone.Dialog is global::Android.App.ProgressDialog) &&
                                (Volatile.Read(ref _operations) <= 0 || Phone.AwaitsUser);
                    var quietFor = TimeSpan.FromSeconds((double)(now - _lastBusy) / Stopwatch.Frequency);
                    if (quiet && quietFor >= settle)
                    {
                        return true;
                    }
                    if (now >= deadline)
                    {
                        return false;
                    }
                    var wait = quiet ? settle - quietFor : TimeSpan.FromMilliseconds(50);
                    Monitor.Wait(Gate, wait < TimeSpan.FromMilliseconds(1) ? TimeSpan.FromMilliseconds(1) : wait);
                }
            }
        }

        private static void EnsureStarted()
        {
            if (_thread != null)
            {
                return;
            }
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
            // A web request of the app in flight is open work too (HttpClient reports each one).
            ActivitySource.AddActivityListener(new ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.PropagationData,
                ActivityStarted = _ => BeginWork(),
                ActivityStopped = _ => EndWork(),
            });
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action action;
                lock (Gate)
                {
                    while (Queue.Count == 0)
                    {
                        Monitor.Wait(Gate);
                    }
                    action = Queue.Dequeue();
                    _running = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Unhandled exception on the UI thread: " + e);
                    lock (Gate)
                    {
                        CrashList.Add(e);
                    }
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(Context);
                    lock (Gate)
                    {
                        _running = false;
                        _lastBusy = Stopwatch.GetTimestamp();
                        Monitor.PulseAll(Gate);
                    }
                }
            }
        }

        private sealed class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

            public override SynchronizationContext CreateCopy() => this;

            // Async void methods tell the context when they start and end; Rx's ObserveOn does too,
            // for as long as a subscription lives, which is no pending work: its calls are skipped.
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void OperationStarted()
            {
                if (!FromRx(new StackFrame(1, false)))
                {
                    BeginWork();
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void OperationCompleted()
            {
                if (!FromRx(new StackFrame(1, false)))
                {
                    EndWork();
                }
            }

            private static bool FromRx(StackFrame caller) => caller.GetMethod()?.DeclaringType?.Namespace?.StartsWith("System.Reactive", StringComparison.Ordinal) == true;
        }
    }
}
