// Stand-in for the maker's CA.Core library: Build, whether this is a debug build, written from its callers.
namespace CA.Core
{
    public static class Build
    {
#if DEBUG
        public static readonly bool IsDebug = true;
#else
        public static readonly bool IsDebug;
#endif
    }
}
