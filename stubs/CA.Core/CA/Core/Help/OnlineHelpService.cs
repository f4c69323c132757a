// Stand-in for the maker's CA.Core library: OnlineHelpService, opening the online manual through the shell when the machine is online.
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using CA.Core.Net;

namespace CA.Core.Help
{
    public class OnlineHelpService : IOnlineHelpService
    {
        private readonly IInternetAvailabilityService internetAvailabilityService;

        public OnlineHelpService(IInternetAvailabilityService internetAvailabilityService)
        {
            this.internetAvailabilityService = internetAvailabilityService;
        }

        public Uri OnlineManualUri { get; } = new Uri("https://www.vendor.example/products/online-manual");

        public Task<bool> TryOpenOnlineManualAsync()
        {
            return Task.Run(() =>
            {
                if (!internetAvailabilityService.IsConnectedToInternet)
                {
                    return false;
                }

                try
                {
                    System.Diagnostics.Process.Start(OnlineManualUri.AbsoluteUri);
                    return true;
                }
                catch (Win32Exception)
                {
                    return false;
                }
            });
        }
    }
}
