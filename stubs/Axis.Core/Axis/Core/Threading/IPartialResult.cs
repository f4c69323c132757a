// Stand-in for the maker's Axis.Core library: IPartialResult, written from its callers.
namespace Axis.Core.Threading
{
    public interface IPartialResult<in T>
    {
        void Report(T value);
    }
}
