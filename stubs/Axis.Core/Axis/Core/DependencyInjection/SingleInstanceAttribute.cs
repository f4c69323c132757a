// Stand-in for the maker's Axis.Core library: SingleInstance, written from its callers (the container registers a marked class once).
using System;

namespace Axis.Core.DependencyInjection
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class SingleInstanceAttribute : Attribute
    {
    }
}
