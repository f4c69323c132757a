// Stand-in for the maker's Axis.MediaStreaming library: ApplicationDataFormat, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public enum ApplicationDataFormat
    {
        None = 0,
        Metadata
    }
}
