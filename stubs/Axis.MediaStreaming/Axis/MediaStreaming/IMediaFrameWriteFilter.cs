// Stand-in for the maker's Axis.MediaStreaming library: IMediaFrameWriteFilter, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public interface IMediaFrameWriteFilter : IWriteFilter<MediaFrame>
    {
    }
}
