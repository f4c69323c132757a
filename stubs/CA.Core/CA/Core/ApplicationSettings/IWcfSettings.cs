// Stand-in for the maker's CA.Core library: IWcfSettings, written from 006 that implements it.
namespace CA.Core.ApplicationSettings
{
    public interface IWcfSettings
    {
        string ProductSuffix { get; }
    }
}
