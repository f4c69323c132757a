// Stand-in for the maker's CA.Core library: TelemetryCategory, the categories its callers name.
namespace CA.Core.Telemetring
{
    public enum TelemetryCategory
    {
        ServerLifetime,
    }
}
