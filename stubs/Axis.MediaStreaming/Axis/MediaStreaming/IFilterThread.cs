// Stand-in for the maker's Axis.MediaStreaming library: IFilterThread, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    /// <summary>A thread that pumps a filter chain from its input to its output.</summary>
    public interface IFilterThread
    {
        void Start();

        void Stop();
    }
}
