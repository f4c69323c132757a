// Stand-in for the maker's Axis.MediaStreaming library: DigitalSignatureResult, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    /// <summary>Outcome of a frame checksum check; Invalid is the name one caller uses for Inconsistent.</summary>
    public enum DigitalSignatureResult
    {
        NotVerified = 0,
        Consistent,
        Inconsistent,
        Invalid = Inconsistent
    }
}
