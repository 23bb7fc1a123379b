using System.Reflection;
using System.Runtime.Loader;
using MileLia.Host.Tool;

namespace MileLia.Tests.Jobs
{
    /// <summary>
    /// The app started from its launcher through the host (stubs/Host), each in a load context of its
    /// own, so every test runs the program from a fresh start: the app keeps its state in statics, as
    /// a new process would clear them. The simulated tool is shared with the test to read its pages.
    /// </summary>
    public sealed class App : IDisposable
    {
        sealed class Process : AssemblyLoadContext
        {
            public Process() : base(isCollectible: true) { }
            protected override Assembly Load(AssemblyName name)
            {
                if (name.Name == "SimulatedTool") return null;
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        Process process;
        dynamic host;

        public string Data { get; }

        public App(string data = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "milelia-" + Guid.NewGuid().ToString("N"));
            Start();
        }

        void Start()
        {
            // A new process starts with the machine's culture; the app sets the default one when it applies a language.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
            process = new Process();
            var type = process.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "MileLia.Host.dll")).GetType("MileLia.Host.AppHost");
            host = type.GetMethod("Start").Invoke(null, new object[] { Data });
        }

        /// <summary>Stops the app and starts it again on the same data folder.</summary>
        public void Restart()
        {
            Stop();
            Start();
        }

        public SimulatedTool Tool => host.Tool;
        public string Screen() => host.Screen();
        public void Tap(string id, int index = 0) => host.Tap(id, index);
        public void Type(string id, string text) => host.Type(id, text);
        public void Item(string id, int n) => host.Item(id, n);
        public void Menu(string id) => host.Menu(id);
        public void Back() => host.Back();
        public void Attach() => host.Attach();
        public void Detach() => host.Detach();
        public void Eor(float torque, float angle) => host.Eor(torque, angle);
        public void Pick(string path) => host.Pick(path);
        public void Wait(int ms) => host.Wait(ms);

        /// <summary>A type of the running app's code (its own load context).</summary>
        public Type AppType(string name) => process.Assemblies.Select(a => a.GetType(name)).First(t => t != null);

        /// <summary>Calls a static method of the running app's code on its UI thread, as the app calls it.</summary>
        public object Call(string type, string method, params object[] args)
        {
            object result = null;
            Action call = () => result = AppType(type).GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(null, args);
            AppType("StandIn.Device").GetMethod("RunOnUi", new[] { typeof(Action) }).Invoke(null, new object[] { call });
            return result;
        }

        /// <summary>The file under the data folder's sdcard, as the app names it (e.g. "MileLia/Backup").</summary>
        public string Sdcard(string path) => Path.Combine(Data, "sdcard", path);

        /// <summary>Waits up to `ms` until the screen holds `text`; returns the last screen.</summary>
        public string WaitFor(string text, int ms = 10000)
        {
            string screen = Screen();
            for (int waited = 0; !screen.Contains(text) && waited < ms; waited += 100)
            {
                Wait(100);
                screen = Screen();
            }
            if (!screen.Contains(text)) throw new Xunit.Sdk.XunitException("Not shown: " + text + "\nScreen:\n" + screen);
            return screen;
        }

        void Stop()
        {
            host?.Dispose();
            host = null;
            process.Unload();
        }

        public void Dispose()
        {
            Stop();
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
