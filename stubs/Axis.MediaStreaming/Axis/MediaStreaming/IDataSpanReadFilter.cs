// Stand-in for the maker's Axis.MediaStreaming library: IDataSpanReadFilter, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public interface IDataSpanReadFilter : IBaseFilter
    {
        DataSpan Read(uint length);
    }
}
