// Stand-in for the maker's Axis.MediaStreaming library: IBaseFilter, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public interface IBaseFilter
    {
        void Start();
    }
}
