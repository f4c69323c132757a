// Stand-in for the maker's CA.Core library: AxisProduct, the products its callers name.
namespace CA.Core.ApplicationSettings
{
    public enum AxisProduct
    {
        Acm,
        Companion,
        EntryReaders,
        ExecutiveEdition,
    }
}
