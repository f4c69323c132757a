// Stand-in for the maker's CA.Core library: WindowsVersion, written from its callers, read from Environment.OSVersion.
using System;

namespace CA.Core.OS
{
    public static class WindowsVersion
    {
        public static readonly Version WindowsVistaVersion = new Version(6, 0);

        public static bool IsXP => Is(5, 1);

        public static bool IsServer2003 => Is(5, 2);

        public static bool IsVista => Is(6, 0);

        /// <summary>Windows Vista and later have User Account Control.</summary>
        public static bool IsUacOS => Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;

        private static bool Is(int major, int minor)
        {
            var os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version.Major == major && os.Version.Minor == minor;
        }
    }
}
