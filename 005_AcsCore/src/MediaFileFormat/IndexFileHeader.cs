/*
 * Reads and writes the 8-byte header that follows the version at the start of an index file. It
 * holds only the offset of the first section. A value of 0 means the file has no section.
 */
using System;
using System.IO;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// The header after the version at the start of an index file: the offset of the first section.
    /// </summary>
    public class IndexFileHeader
    {
        /// <summary>
        /// One Int64 field.
        /// </summary>
        public static long Size => 8L;

        public long FirstSectionOffset { get; set; }

        public void Write(BinaryWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            try
            {
                // Only the offset is written; the version is written separately, before this
                // header.
                writer.Write(FirstSectionOffset);
            }
            catch (IOException e)
            {
                throw new MediaException("Could not write index file header.", e);
            }
        }

        public void Read(BinaryReader reader, uint version)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            // Versions newer than CurrentVersion are rejected before anything is read. Older
            // versions read the same 8 bytes.
            if (version > IndexFileFormatHandler.CurrentVersion)
            {
                throw IndexFileFormatHandler.CreateUnsupportedVersionException(version);
            }

            try
            {
                FirstSectionOffset = reader.ReadInt64();
            }
            catch (IOException e)
            {
                throw new MediaException("Could not read index file header.", e);
            }
        }
    }
}
