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

        readonly string data = Path.Combine(Path.GetTempPath(), "milelia-" + Guid.NewGuid().ToString("N"));
        Process process;
        dynamic host;

        public App() => Start();

        /// <summary>A first start past the licence and App settings; `settings` acts on App settings before Next.</summary>
        public static App Home(Action<App> settings = null)
        {
            var app = new App();
            app.WaitFor("LegalScreenActivity");
            app.Tap("btn_license_continue");
            settings?.Invoke(app);
            app.Tap("BtnNext");
            return app;
        }

        void Start()
        {
            // A new process starts with the machine's culture; the app sets the default one when it applies a language.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
            process = new Process();
            var type = process.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "MileLia.Host.dll")).GetType("MileLia.Host.AppHost");
            host = type.GetMethod("Start").Invoke(null, new object[] { data });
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
        public string Sdcard(string path) => Path.Combine(data, "sdcard", path);

        /// <summary>Waits up to `ms` until the screen holds `text`; returns the last screen.</summary>
        public string WaitFor(string text, int ms = 10000) => Until(s => s.Contains(text), ms, "Not shown: " + text);

        /// <summary>Waits up to `ms` until the screen no longer holds `text` (e.g. a wait dialog has gone).</summary>
        public string WaitGone(string text, int ms = 10000) => Until(s => !s.Contains(text), ms, "Still shown: " + text);

        /// <summary>Waits up to `ms` until the screen passes `done`; returns the last screen.</summary>
        public string Until(Func<string, bool> done, int ms = 10000, string what = "Not reached")
        {
            string screen = Screen();
            for (int waited = 0; !done(screen) && waited < ms; waited += 100)
            {
                Wait(100);
                screen = Screen();
            }
            if (!done(screen)) throw new Xunit.Sdk.XunitException(what + "\nScreen:\n" + screen);
            return screen;
        }

        /// <summary>Waits up to `ms` until `done` holds (e.g. of what the tool holds).</summary>
        public void Until(Func<bool> done, int ms = 10000)
        {
            for (int waited = 0; !done() && waited < ms; waited += 100) Wait(100);
            if (!done()) throw new Xunit.Sdk.XunitException("Not reached\nScreen:\n" + Screen());
        }

        /// <summary>Waits until the tool has had no request for `ms` (the app's reads or writes are over).</summary>
        public void Quiet(int ms = 500)
        {
            for (int n = -1, quiet = 0, waited = 0; quiet < ms && waited < 60000; waited += 100)
            {
                n = Tool.Requests.Count;
                Wait(100);
                quiet = n == Tool.Requests.Count ? quiet + 100 : 0;
            }
        }

        /// <summary>Plugs the tool in and waits until the app has read it and set its clock, then the active configuration (800 ms a page).</summary>
        public void Connect()
        {
            int from = Tool.Requests.Count;
            Attach();
            Until(() => Tool.Requests.Skip(from).Any(r => r.Command == 0x91), 20000);
            Quiet(1000);
        }

        /// <summary>Taps `row` and picks item `n` of the list dialog it opens.</summary>
        public void Choose(string row, int n)
        {
            Tap(row);
            Item("alertMceTextViewBase_radioGroup", n);
            Tap("btnYes");
        }

        /// <summary>Types the tool passcode in the dialog that asks for it.</summary>
        public void Passcode(string code = "1234")
        {
            Type("pin_hidden_edittext", code);
            Tap("dialog_blue_btn_ok");
        }

        /// <summary>Puts `bytes` into the simulated tool's page at `offset`.</summary>
        public void Patch(int page, int offset, params byte[] bytes)
        {
            byte[] p = Tool.Page(page);
            bytes.CopyTo(p, offset);
            Tool.SetPage(page, p);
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
            try { Directory.Delete(data, true); } catch (IOException) { }
        }
    }
}
