// Stand-in for the maker's Axis.DependencyInjection library: IResolver, written from its callers.
using System;

namespace Axis.DependencyInjection
{
    public interface IResolver : IDisposable
    {
        T Resolve<T>();
    }
}
