// Stand-in for the maker's CA.Core library: IStoppablePartialResult, written from its callers (they only name the open type).
namespace CA.Core.Threading
{
    public interface IStoppablePartialResult<in T>
    {
    }
}
