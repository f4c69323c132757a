// Stand-in for the maker's CA.Core library: IInternetAvailabilityService, written from its callers.
namespace CA.Core.Net
{
    public interface IInternetAvailabilityService
    {
        bool IsConnectedToInternet { get; }
    }
}
