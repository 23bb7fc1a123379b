// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity): only the members MileLia calls.
// It hands on to .NET's own network check.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}
