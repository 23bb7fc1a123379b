// Stand-in for Android.OS Looper/Handler/Message: a real message loop per thread (the UI thread has the main looper).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic] static Looper current;
        sealed class Entry { public long When; public Handler Target; public object Token; public Action Run; }
        readonly List<Entry> queue = new List<Entry>();
        bool quit;

        static readonly List<Looper> all = new List<Looper>();
        Looper() { Thread = new Java.Lang.Thread(System.Threading.Thread.CurrentThread); lock (all) all.Add(this); }
        // The process ends: every looper stops.
        internal static void QuitAll() { Looper[] ls; lock (all) { ls = all.ToArray(); all.Clear(); } foreach (var l in ls) l.Quit(); }

        public Java.Lang.Thread Thread { get; }
        public static Looper MainLooper { get; private set; }
        public static Looper MyLooper() => current;
        /// <summary>
        /// Replaces any looper the thread already has, where Android's prepare throws a
        /// RuntimeException on a second call.
        /// </summary>
        public static void Prepare() => current = new Looper();
        internal static void PrepareMainLooper() { Prepare(); MainLooper = current; }
        /// <summary>
        /// With no prepared looper this throws NullReferenceException, where Android throws a
        /// RuntimeException saying prepare was not called.
        /// </summary>
        public static void Loop() => current.Run();
        public void Quit() { lock (queue) { quit = true; Monitor.PulseAll(queue); } }

        internal static long Now => System.Environment.TickCount64;
        internal bool IsCurrent => System.Threading.Thread.CurrentThread == Thread.Native;

        internal bool Enqueue(Handler target, object token, Action run, long delayMillis)
        {
            lock (queue)
            {
                if (quit) return false;
                var e = new Entry { When = Now + Math.Max(0, delayMillis), Target = target, Token = token, Run = run };
                int i = queue.Count;
                while (i > 0 && queue[i - 1].When > e.When) i--;
                queue.Insert(i, e);
                Monitor.PulseAll(queue);
                return true;
            }
        }

        internal int DueCount() { lock (queue) { long now = Now; return queue.Count(e => e.When <= now); } }

        internal void Remove(Handler target, object token)
        {
            lock (queue) queue.RemoveAll(e => e.Target == target && (token == null || ReferenceEquals(e.Token, token)));
        }

        void Run()
        {
            // As in Xamarin.Android, only the main (UI) thread gets a synchronization context.
            if (this == MainLooper) SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            try
            {
                while (true)
                {
                    Entry next;
                    lock (queue)
                    {
                        while (true)
                        {
                            if (quit) return;
                            if (queue.Count > 0)
                            {
                                long wait = queue[0].When - Now;
                                if (wait <= 0) { next = queue[0]; queue.RemoveAt(0); break; }
                                Monitor.Wait(queue, (int)Math.Min(wait, int.MaxValue));
                            }
                            else Monitor.Wait(queue);
                        }
                    }
                    try { next.Run(); }
                    catch (ThreadInterruptedException) { throw; }
                    catch (Exception ex) { StandIn.Device.ReportUncaught(ex); }
                }
            }
            catch (ThreadInterruptedException) { }
            finally { lock (queue) { quit = true; queue.Clear(); } }
        }
    }

    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper looper;
        public LooperSynchronizationContext(Looper looper) { this.looper = looper; }
        public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(null, null, () => d(state), 0);
    }

    public class Handler : Java.Lang.Object
    {
        /// <summary>
        /// On a thread without a looper this falls back to the main looper, where Android's
        /// no-argument Handler constructor throws a RuntimeException.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) { Looper = looper; }
        public Looper Looper { get; }

        public bool Post(Action action) => Looper.Enqueue(this, action, action, 0);
        public bool PostDelayed(Action action, long delayMillis) => Looper.Enqueue(this, action, action, delayMillis);
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => Looper.Enqueue(this, r, r.Run, delayMillis);
        public bool SendMessage(Message msg) => Looper.Enqueue(this, msg, () => HandleMessage(msg), 0);
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Looper.Remove(this, token);
        public virtual void HandleMessage(Message msg) { }
    }

    public sealed class Message : Java.Lang.Object
    {
        public Bundle Data { get => data ??= new Bundle(); set => data = value; }
        Bundle data;
        /// <summary>
        /// Always allocates a new Message, where Android may hand back a recycled one from its
        /// pool.
        /// </summary>
        public static Message Obtain() => new Message();
    }
}
