using System;
using System.Runtime.InteropServices;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// The format versions of media files that exist.
    /// </summary>
    public enum MediaFileFormatVersion
    {
        /// <summary>
        /// Numeric values are stored in files and in a database column, so existing members must
        /// keep their values and new versions must be appended.
        /// </summary>
        Version0 = 0,

        /// <summary>
        /// In this version, the MediaFileFormatVersion column of the MediaFile table is never set to 1 due to a bug.
        /// </summary>
        Version1 = 1,

        /// <summary>
        /// Introduced media timestamp.
        /// </summary>
        Version2 = 2,

        /// <summary>
        /// Index format changed to store last frame time instead of duration
        /// </summary>
        Version3 = 3,

        /// <summary>
        /// Changed on Recorded Data.
        /// AAC order is changed from RAW-HBR to HBR-RAW.
        /// Json Metadata is changed from AssemblyQualifiedName to ToString.
        /// </summary>
        Version4 = 4
    }
}
