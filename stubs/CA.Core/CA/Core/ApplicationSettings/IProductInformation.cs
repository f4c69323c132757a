// Stand-in for the maker's CA.Core library: IProductInformation, written from 006 that implements it and the parts that read it.
namespace CA.Core.ApplicationSettings
{
    public interface IProductInformation
    {
        AxisProduct AxisProduct { get; }
        string ProductDisplayName { get; }
        string ProductVersion { get; }
    }
}
