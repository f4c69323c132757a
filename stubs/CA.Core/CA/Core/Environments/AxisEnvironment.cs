// Stand-in for the maker's CA.Core library: AxisEnvironment, written from its callers.
using System;
using System.IO;

namespace CA.Core.Environments
{
    public static class AxisEnvironment
    {
        /// <summary>The products' shared data folder under the common application data folder.</summary>
        public static string ProductDataPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Axis Communications");
    }
}
