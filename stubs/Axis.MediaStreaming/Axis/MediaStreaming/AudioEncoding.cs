// Stand-in for the maker's Axis.MediaStreaming library: AudioEncoding, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public enum AudioEncoding
    {
        None = 0,
        Unknown,
        Aac,
        AacLcAdts,
        G711,
        L16,
        Zipstream
    }
}
