// Stand-in for the maker's Axis.MediaStreaming library: IMediaFrameReadFilter, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public interface IMediaFrameReadFilter : IBaseFilter
    {
        MediaFrame Read();
    }
}
