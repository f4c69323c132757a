// Stand-in for the maker's Axis.MediaStreaming library: ErrorMediaType, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    /// <summary>Which side a media error belongs to.</summary>
    public enum ErrorMediaType
    {
        Unknown = 0,
        ClientFault,
        ErrorMediaLive
    }
}
