// Stand-in for the maker's CA.Core library: IDiscoveryDefaultValues, written from 006 that implements it.

namespace CA.Core.ApplicationSettings
{
    public interface IDiscoveryDefaultValues
    {
    }
}
