// Stand-in for the maker's CA.Core library: PathUtilities, written from its callers.
using System;
using System.Globalization;

namespace CA.Core.IO
{
    public static class PathUtilities
    {
        public static string GetMyDocumentsPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// "networktrace" and ".pcapng" give e.g. "networktrace_20261214_013500.pcapng", stamped in
        /// UTC or local time.
        /// </summary>
        public static string GetTimestampedFileName(string name, string extension, bool useUtc)
        {
            var now = useUtc ? DateTime.UtcNow : DateTime.Now;
            return name + "_" + now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + extension;
        }
    }
}
