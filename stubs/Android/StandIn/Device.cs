// Stand-in machinery (not an Android API): the device the app runs on — UI thread with the main looper, activity stack,
// dialogs, toasts, services, receivers, USB — and the small API the host and in-process tests drive it with.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;

namespace StandIn
{
    // A request the device cannot carry out (no such view, view not shown, item disabled, ...).
    public class DeviceException : Exception { public DeviceException(string m) : base(m) { } }

    public static partial class Device
    {
        public static string DataDir { get; private set; }
        static readonly UsbManager usb = new UsbManager();

        static Thread uiThread;
        static Looper main;
        static readonly InputMethodManager imm = new InputMethodManager();
        internal static readonly List<Activity> Stack = new List<Activity>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        internal static readonly Dictionary<View, Android.Support.V4.App.Fragment> Fragments = new Dictionary<View, Android.Support.V4.App.Fragment>();

        sealed class Note { public string Text; public DateTime Shown; public TimeSpan Lasts; public bool Cancelled, Reported; public object Source; }
        static readonly List<Note> toasts = new List<Note>(), huds = new List<Note>();
        static readonly List<Intent> externals = new List<Intent>();
        static int externalsReported;
        static readonly List<Exception> errors = new List<Exception>();
        static int errorsReported;
        static readonly Queue<string> picks = new Queue<string>();

        // ---- start / stop ----

        // Starts the app as Android would: the Application (OnCreate on the UI thread), then the [Activity(MainLauncher = true)] activity.
        public static void Start(string appDir, string dataDir, Type resourceType, Type applicationType)
        {
            // A new process starts in the system's locale, whatever a previous run chose.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = null;
            Res.AppDir = appDir;
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            Res.ResourceType = resourceType;
            using (var ready = new ManualResetEventSlim())
            {
                uiThread = new Thread(() => { Looper.PrepareMainLooper(); main = Looper.MainLooper; ready.Set(); Looper.Loop(); }) { Name = "main", IsBackground = true };
                uiThread.Start();
                ready.Wait();
            }
            RunOnUi(() =>
            {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
                var app = (Application)Activator.CreateInstance(applicationType, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);
                Safe(app.OnCreate);
                // Android reads the launcher activity from the manifest, but here it is the first
                // type in the application's assembly marked MainLauncher, and First throws when
                // there is none.
                var launcher = applicationType.Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true);
                StartActivity(new Intent(app, launcher));
            });
            Idle();
        }

        public static void Shutdown()
        {
            RunOnUi(() =>
            {
                foreach (var a in Enumerable.Reverse(Stack).ToList()) Teardown(a);
                Stack.Clear(); lock (dialogs) dialogs.Clear();
                bindings.Clear();
                foreach (var s in services.Values.ToList()) Safe(s.svc.OnDestroy);
                services.Clear(); receivers.Clear();
            });
            Looper.QuitAll();
            Hoho.Android.UsbSerial.Extensions.SerialInputOutputManager.CloseAll();
            uiThread.Join(5000);
        }

        // ---- the UI thread ----

        static bool OnUiThread => main.IsCurrent;

        public static void RunOnUi(Action action) => RunOnUi<object>(() => { action(); return null; });

        // Runs on the UI thread and waits; an exception thrown there is thrown here.
        public static T RunOnUi<T>(Func<T> func)
        {
            if (OnUiThread) return func();
            T result = default; Exception error = null;
            using var done = new ManualResetEventSlim();
            main.Enqueue(null, null, () => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } }, 0);
            done.Wait();
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        // Lets the UI thread run everything that is due now (posted work, layouts, lifecycle).
        public static void Idle()
        {
            for (int i = 0; i < 50 && !OnUiThread; i++) if (RunOnUi(() => { FlushLayouts(); return main.DueCount() == 0; })) return;
        }

        public static void Wait(int ms) { Thread.Sleep(Math.Max(0, ms)); Idle(); }

        internal static void ReportUncaught(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            lock (errors) errors.Add(e);
            Console.Error.WriteLine("[android] uncaught " + e.GetType().Name + ": " + e.Message);
            if (!string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_LOG"))) Console.Error.WriteLine(e);
            try { Java.Lang.Thread.DefaultUncaughtExceptionHandler?.UncaughtException(main?.Thread, Java.Lang.Throwable.FromException(e)); } catch { }
        }
        static void Safe(Action a) { try { a(); } catch (Exception e) { ReportUncaught(e); } }

        static readonly Dictionary<object, Action> layouts = new Dictionary<object, Action>();
        internal static void PostLayout(object view, Action relayout)
        {
            lock (layouts)
            {
                bool posted = layouts.ContainsKey(view);
                layouts[view] = relayout;
                if (posted) return;
            }
            new Handler(Looper.MainLooper).Post(() => RunLayout(view));
        }
        static void RunLayout(object view)
        {
            Action a;
            lock (layouts) { if (!layouts.Remove(view, out a)) return; }
            a();
        }
        internal static void FlushLayouts()
        {
            for (int i = 0; i < 20; i++)
            {
                object[] keys;
                lock (layouts) keys = layouts.Keys.ToArray();
                if (keys.Length == 0) return;
                foreach (var k in keys) Safe(() => RunLayout(k));
            }
        }

        internal static void MeasureWindow(Window w) => Safe(w.Decor.Measure);

        /// <summary>
        /// Only these two names give a service here, and any other name gives null, while Android
        /// returns a service for each name it knows.
        /// </summary>
        internal static Java.Lang.Object SystemService(string name) => name switch
        {
            Context.UsbService => usb,
            Context.InputMethodService => imm,
            _ => null,
        };

        // ---- activities ----

        static Activity TopActivity => Stack.LastOrDefault();

        static readonly List<Intent> pendingLaunch = new List<Intent>();
        static readonly List<Activity> pendingFinish = new List<Activity>();
        static bool settlePosted;

        internal static void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                lock (externals) externals.Add(intent);
                return;
            }
            lock (pendingLaunch) pendingLaunch.Add(intent);
            PostSettle();
        }

        internal static void FinishActivity(Activity a) { lock (pendingLaunch) pendingFinish.Add(a); PostSettle(); }

        static void PostSettle()
        {
            lock (pendingLaunch) { if (settlePosted) return; settlePosted = true; }
            new Handler(Looper.MainLooper).Post(Settle);
        }

        // Applies the pending starts and finishes in Android's order: the resumed activity pauses, new ones are created
        // and started, the new top resumes, then the covered one stops (and is finished if NoHistory) and finished ones are destroyed.
        static void Settle()
        {
            List<Intent> launches; List<Activity> finishes;
            lock (pendingLaunch) { settlePosted = false; launches = pendingLaunch.ToList(); pendingLaunch.Clear(); finishes = pendingFinish.Where(Stack.Contains).Distinct().ToList(); pendingFinish.Clear(); }
            var oldTop = Stack.LastOrDefault(a => a.LifeState == Activity.State.Resumed);
            if (oldTop != null && (launches.Count > 0 || finishes.Contains(oldTop))) Safe(oldTop.PerformPause);
            var created = new List<Activity>();
            foreach (var intent in launches)
            {
                var top = Stack.LastOrDefault(a => !finishes.Contains(a));
                var attr = intent.Component.GetCustomAttribute<ActivityAttribute>(false);
                // A SingleTop launch of the activity already on top is dropped here, and unlike
                // Android, that activity gets no OnNewIntent call with the new intent.
                if (top != null && top.GetType() == intent.Component && attr?.LaunchMode == Android.Content.PM.LaunchMode.SingleTop) continue;
                Activity a;
                try { a = (Activity)Activator.CreateInstance(intent.Component); }
                catch (Exception e) { ReportUncaught(e); continue; }
                a.Intent = intent;
                Stack.Add(a);
                created.Add(a);
                Safe(a.PerformCreate);
            }
            foreach (var f in finishes) Stack.Remove(f);
            var newTop = Stack.LastOrDefault();
            foreach (var a in created.Where(a => a != newTop)) { Safe(a.PerformStart); Safe(a.PerformStop); }
            if (newTop != null && !newTop.IsFinishing && newTop.LifeState != Activity.State.Resumed)
            {
                if (newTop.LifeState is Activity.State.Created or Activity.State.Stopped) Safe(newTop.PerformStart);
                Safe(newTop.PerformResume);
            }
            foreach (var f in finishes) Teardown(f);
            if (oldTop != null && oldTop != newTop && Stack.Contains(oldTop))
            {
                Safe(oldTop.PerformStop);
                if (oldTop.GetType().GetCustomAttribute<ActivityAttribute>(false)?.NoHistory == true) { oldTop.IsFinishing = true; Stack.Remove(oldTop); Teardown(oldTop); }
            }
        }

        static void Teardown(Activity a)
        {
            a.IsFinishing = true;
            if (a.LifeState == Activity.State.Resumed) Safe(a.PerformPause);
            if (a.LifeState is Activity.State.Started or Activity.State.Paused) Safe(a.PerformStop);
            if (a.LifeState != Activity.State.Destroyed) Safe(a.PerformDestroy);
            // An activity's dialogs that are still open are dropped here without a word, while
            // Android removes them too but logs a leaked-window error.
            lock (dialogs) dialogs.RemoveAll(d => d.Context == a);
            lock (receivers) receivers.RemoveAll(r => r.ctx == a);
        }

        // ---- dialogs, toasts, HUD, outside intents, file picker ----

        internal static void ShowDialog(Dialog d)
        {
            if (d.Context is Activity a && (a.LifeState == Activity.State.Destroyed || !Stack.Contains(a)))
                throw new WindowManagerBadTokenException("Unable to add window -- token android.os.BinderProxy is not valid; is your activity running?");
            lock (dialogs) { if (dialogs.Contains(d)) return; dialogs.Add(d); }
            MeasureWindow(d.Window);
        }
        internal static void DismissDialog(Dialog d) { lock (dialogs) dialogs.Remove(d); }

        // Open dialogs of the top activity (or of no activity), top first.
        static IEnumerable<Dialog> VisibleDialogs { get { lock (dialogs) return Enumerable.Reverse(dialogs).Where(d => !(d.Context is Activity a) || a == TopActivity).ToList(); } }

        internal static void ShowToast(Android.Widget.Toast t)
        {
            lock (toasts) toasts.Add(new Note { Text = t.Text, Shown = DateTime.Now, Lasts = TimeSpan.FromSeconds(t.Duration == Android.Widget.ToastLength.Long ? 3.5 : 2), Source = t });
        }
        internal static void CancelToast(Android.Widget.Toast t) { lock (toasts) foreach (var n in toasts.Where(n => n.Source == t)) n.Cancelled = true; }

        internal static void ShowHud(string status, int progress, TimeSpan? timeout)
        {
            lock (huds)
            {
                foreach (var h in huds) h.Cancelled = true;
                if (status != null || progress >= 0)
                    huds.Add(new Note { Text = (status ?? "") + (progress >= 0 ? " (progress " + progress + ")" : ""), Shown = DateTime.Now, Lasts = timeout ?? TimeSpan.MaxValue });
            }
        }

        static bool Active(Note n) => !n.Cancelled && (n.Lasts == TimeSpan.MaxValue || DateTime.Now - n.Shown < n.Lasts);

        public static void Pick(string path) { lock (picks) picks.Enqueue(Path.GetFullPath(path)); }
        internal static string TakePickedFile() { lock (picks) return picks.Count > 0 ? picks.Dequeue() : null; }

        // ---- broadcasts and services ----

        static readonly List<(Context ctx, BroadcastReceiver r, IntentFilter f)> receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();

        internal static void RegisterReceiver(Context ctx, BroadcastReceiver r, IntentFilter f) { lock (receivers) receivers.Add((ctx, r, f)); }
        internal static void UnregisterReceiver(BroadcastReceiver r)
        {
            lock (receivers) if (receivers.RemoveAll(x => x.r == r) == 0) throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + r);
        }
        internal static void SendBroadcast(Intent intent)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                List<(Context ctx, BroadcastReceiver r, IntentFilter f)> targets;
                // Only the intent's action is matched here, while Android's IntentFilter also
                // checks categories and data.
                lock (receivers) targets = receivers.Where(x => x.f.Actions.Contains(intent.Action)).ToList();
                foreach (var t in targets) Safe(() => t.r.OnReceive(t.ctx, intent));
            });
        }

        static readonly Dictionary<Type, (Service svc, IBinder binder)> services = new Dictionary<Type, (Service, IBinder)>();
        static readonly Dictionary<IServiceConnection, (Type type, Intent intent)> bindings = new Dictionary<IServiceConnection, (Type, Intent)>();

        internal static bool BindService(Context from, Intent intent, IServiceConnection conn)
        {
            var type = intent.Component;
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (!services.TryGetValue(type, out var s))
                {
                    var svc = (Service)Activator.CreateInstance(type);
                    svc.OnCreate();
                    services[type] = s = (svc, svc.OnBind(intent));
                }
                bindings[conn] = (type, intent);
                conn.OnServiceConnected(new ComponentName(from.PackageName, type.FullName), s.binder);
            });
            // Always true, even before the service exists or when it can't be made, while Android
            // returns false when it can't find the service.
            return true;
        }

        internal static void UnbindService(IServiceConnection conn)
        {
            if (!bindings.Remove(conn, out var b)) throw new Java.Lang.IllegalArgumentException("Service not registered: " + conn);
            if (bindings.Values.Any(x => x.type == b.type)) return;
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (bindings.Values.Any(x => x.type == b.type) || !services.Remove(b.type, out var s)) return;
                s.svc.OnUnbind(b.intent);
                s.svc.OnDestroy();
            });
        }

        // ---- USB ----

        // Plugs in a USB-serial device with the tool's ids (VENDOR_ID 7035, PRODUCT_ID 18) whose wire is `endpoint`.
        public static UsbDevice Attach(ISerialEndpoint endpoint)
        {
            var d = new UsbDevice(7035, 18, endpoint);
            usb.Attach(d);
            return d;
        }

        public static void Detach(UsbDevice device) => usb.Detach(device);
    }
}
