using System.Globalization;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Constants of the index file format: a UInt32 version, the file header, then sections,
    /// each a section header followed by its frame headers.
    /// </summary>
    public static class IndexFileFormatHandler
    {
        /// <summary>Version written by IndexFormatWriter (the frame header layout with media size).</summary>
        public static readonly uint CurrentVersion = 1;

        /// <summary>Offset that marks "no (more) section": no section can start at offset 0.</summary>
        public const long NoMoreSectionOffset = 0;

        public static readonly string DefaultFileNameSuffix = ".acsi";

        public static UnsupportedVersionException CreateUnsupportedVersionException(uint version)
        {
            return new UnsupportedVersionException(string.Format(CultureInfo.InvariantCulture, "Reading from index file version {0} is not supported.", version));
        }
    }
}
