// Stand-in for the maker's Axis.MediaStreaming library: IByteReadFilter, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    /// <summary>A source of bytes; 0 bytes read (or an empty array) means the media has ended.</summary>
    public interface IByteReadFilter : IBaseFilter
    {
        byte[] Read();

        int Read(byte[] buffer, int offset, int count);
    }
}
