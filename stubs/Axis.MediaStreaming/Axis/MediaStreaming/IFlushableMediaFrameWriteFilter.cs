// Stand-in for the maker's Axis.MediaStreaming library: IFlushableMediaFrameWriteFilter, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public interface IFlushableMediaFrameWriteFilter : IMediaFrameWriteFilter
    {
        void Flush();
    }
}
