// Stand-in for the maker's CA.Core library: AxisProductType, the program kinds its callers name.
namespace CA.Core
{
    public enum AxisProductType
    {
        Acm,
        AcmSetupActions,
    }
}
