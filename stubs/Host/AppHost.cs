// Stand-in for the phone the app runs on: the host's part and no more. It starts the app as Android
// would (StandIn.Device), plugs the simulated tool in and out, and carries out the user's commands.
// The same commands serve the console (Program) and in-process tests.
using System;
using System.Globalization;
using Android.Hardware.Usb;
using MileLia.Host.Tool;
using StandIn;

namespace MileLia.Host
{
    public sealed class AppHost : IDisposable
    {
        sealed class Wire : ISerialEndpoint
        {
            readonly SimulatedTool tool;
            public Wire(SimulatedTool tool) { this.tool = tool; tool.Send += f => Send?.Invoke(f); }
            public void Write(byte[] data) => tool.Write(data);
            public event Action<byte[]> Send;
        }

        UsbDevice usb;

        /// <summary>The simulated tool; it keeps its memory while it is unplugged.</summary>
        public SimulatedTool Tool { get; } = new SimulatedTool();

        public static AppHost Start(string dataDir)
        {
            Device.Start(AppContext.BaseDirectory, dataDir, typeof(MileLia.Droid.Resource), typeof(MileLia.Droid.MileLiaApplication));
            return new AppHost();
        }

        public string Screen() => Device.Screen();
        public void Tap(string id, int index = 0) => Device.Tap(id, index);
        public void Type(string id, string text) => Device.Type(id, text);
        public void Item(string id, int n) => Device.Item(id, n);
        public void Menu(string id) => Device.Menu(id);
        public void Back() => Device.Back();
        public void Pick(string path) => Device.Pick(path);
        public void Wait(int ms) => Device.Wait(ms);

        public void Attach()
        {
            if (usb != null) throw new DeviceException("the tool is already attached");
            usb = Device.Attach(new Wire(Tool));
            Device.Idle();
        }

        public void Detach()
        {
            if (usb == null) throw new DeviceException("no tool is attached");
            Device.Detach(usb);
            usb = null;
            Device.Idle();
        }

        public void Eor(float torque, float angle)
        {
            if (usb == null) throw new DeviceException("no tool is attached");
            Tool.Eor(torque, angle);
        }

        /// <summary>Carries out one command line; returns what it prints (the screen for `screen`).</summary>
        public string Run(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return "";
            string Arg(int i) => parts.Length > i ? parts[i] : throw new DeviceException(parts[0] + ": missing argument");
            float F(int i) => float.Parse(Arg(i), CultureInfo.InvariantCulture);
            switch (parts[0])
            {
                case "screen": return Screen();
                case "tap": Tap(Arg(1), parts.Length > 2 ? int.Parse(parts[2]) : 0); break;
                case "type": Type(Arg(1), parts.Length > 2 ? parts[2] : ""); break;
                case "item": Item(Arg(1), int.Parse(Arg(2))); break;
                case "menu": Menu(Arg(1)); break;
                case "back": Back(); break;
                case "attach": Attach(); break;
                case "detach": Detach(); break;
                case "eor": Eor(F(1), F(2)); break;
                case "pick": Pick(line.Trim().Substring(4).Trim()); break;
                case "wait": Wait(int.Parse(Arg(1))); break;
                default: throw new DeviceException("unknown command: " + parts[0]);
            }
            return "";
        }

        public void Dispose()
        {
            Device.Shutdown();
            Tool.Dispose();
        }
    }
}
