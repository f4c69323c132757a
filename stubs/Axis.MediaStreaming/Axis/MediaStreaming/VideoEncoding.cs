// Stand-in for the maker's Axis.MediaStreaming library: VideoEncoding, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public enum VideoEncoding
    {
        None = 0,
        Unknown,
        Auto,
        Jpeg,
        Mjpeg,
        Mpeg4,
        H264,
        H265
    }
}
