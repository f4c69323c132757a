// Stand-in for the maker's Axis.MediaStreaming library: IWriteFilter, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public interface IWriteFilter<in T>
    {
        void Start();

        void Stop();

        void Write(T mediaItem);
    }
}
