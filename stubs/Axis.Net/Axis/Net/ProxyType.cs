// Stand-in for the maker's Axis.Net library: ProxyType, how the server reaches the internet, written from its callers (015 stores the value as an int; 006's default is 2).
namespace Axis.Net
{
    public enum ProxyType
    {
        DisableProxy,
        ManualProxy,
        Autoconfigure
    }
}
