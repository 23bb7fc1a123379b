// Stand-in for the phone's launcher: `dotnet run --project stubs/Host [-- --data DIR]`, then one command a
// line (screen, tap ID [N], type ID TEXT, item ID N, menu ID, back, attach, detach, eor TORQUE ANGLE, pick PATH,
// wait MS, quit) from the terminal or a piped script.
using System;
using System.IO;
using StandIn;

namespace MileLia.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".milelia");
            for (int i = 0; i < args.Length - 1; i++) if (args[i] == "--data") data = args[i + 1];
            using var host = AppHost.Start(data);
            Console.WriteLine(host.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    var output = host.Run(line);
                    if (output.Length > 0) Console.WriteLine(output);
                }
                catch (DeviceException e) { Console.WriteLine("! " + e.Message); }
            }
            return 0;
        }
    }
}
