// Stand-in for the Xam.Plugin.Connectivity package: reports the network state; the Device's
// `offline` / `online` commands set ConnectivityImplementation.IsConnected.
namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        private static readonly ConnectivityImplementation current = new ConnectivityImplementation();

        public static IConnectivity Current => current;
    }

    public class ConnectivityImplementation : IConnectivity
    {
        public bool IsConnected { get; set; } = true;
    }
}
