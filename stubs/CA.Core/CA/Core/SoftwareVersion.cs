// Stand-in for the maker's CA.Core library: SoftwareVersion, written from its callers (major, minor, build, revision, suffix).
using System.Linq;

namespace CA.Core
{
    public class SoftwareVersion
    {
        public SoftwareVersion(string major, string minor, string build, string revision, string suffix)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = revision;
            Suffix = suffix;
        }

        public string Major { get; }
        public string Minor { get; }
        public string Build { get; }
        public string Revision { get; }
        public string Suffix { get; }

        public override string ToString() => string.Join(".", new[] { Major, Minor, Build, Revision }.Where(p => p != null));
    }
}
