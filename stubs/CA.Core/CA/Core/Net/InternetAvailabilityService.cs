// Stand-in for the maker's CA.Core library: InternetAvailabilityService, read from the machine's network interfaces.
using System.Linq;
using System.Net.NetworkInformation;

namespace CA.Core.Net
{
    public class InternetAvailabilityService : IInternetAvailabilityService
    {
        /// <summary>
        /// True when a network interface other than loopback or a tunnel is up.
        /// </summary>
        public bool IsConnectedToInternet =>
            NetworkInterface.GetIsNetworkAvailable() &&
            NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up &&
                n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                n.NetworkInterfaceType != NetworkInterfaceType.Tunnel);
    }
}
