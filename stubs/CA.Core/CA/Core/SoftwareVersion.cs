// Stand-in for the maker's CA.Core library: SoftwareVersion, written from its callers (major, minor, build, revision, suffix).

namespace CA.Core
{
    public class SoftwareVersion
    {
        public SoftwareVersion(string major, string minor, string build, string revision, string suffix)
        {
        }
    }
}
