/*
 * Reads an index stream by absolute offsets: a 32-bit format version at offset 0, a file header
 * right after it, then section and frame headers at offsets the caller supplies. The version is
 * read once and cached, and every header read passes it to the header's Read so the layout can
 * depend on it. Frame headers store no links here; the neighbours of a frame are the given offset
 * plus or minus the frame header size of the file's version.
 */
using System;
using System.IO;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Reads the headers of an index file written by IndexFormatWriter. Frame headers of a section
    /// follow each other, so the neighbours of a frame header lie one header size away.
    /// </summary>
    public class IndexFormatReader : IIndexFormatReader
    {
        private const long Version0FrameHeaderSize = 21;
        private readonly BinaryReader reader;
        /// <summary>
        /// Null until FormatVersion first reads successfully; a failed read leaves it null, so the
        /// next access tries again.
        /// </summary>
        private uint? formatVersion;

        public IndexFormatReader(BinaryReader reader)
        {
            this.reader = reader ?? throw new ArgumentNullException(nameof(reader));
            // Every read starts with an absolute seek, so a forward-only stream is refused here
            // rather than on first use.
            if (!reader.BaseStream.CanSeek)
            {
                throw new ArgumentException("Input stream must be seekable.", nameof(reader));
            }
        }

        public uint FormatVersion
        {
            get
            {
                if (formatVersion == null)
                {
                    try
                    {
                        reader.BaseStream.Seek(0, SeekOrigin.Begin);
                        // A stream shorter than four bytes ends here with an EndOfStreamException,
                        // which is an IOException and so comes out as a MediaException.
                        formatVersion = reader.ReadUInt32();
                    }
                    catch (IOException e)
                    {
                        throw new MediaException("Could not read index format version.", e);
                    }
                }

                return formatVersion.Value;
            }
        }

        public long FirstSectionHeaderOffset
        {
            get
            {
                // An index that never got a section has no file header.
                if (reader.BaseStream.Length < sizeof(uint) + IndexFileHeader.Size)
                {
                    return IndexFileFormatHandler.NoMoreSectionOffset;
                }

                var version = FormatVersion;
                var header = new IndexFileHeader();
                Seek(sizeof(uint));
                header.Read(reader, version);
                return header.FirstSectionOffset;
            }
        }

        private long FrameHeaderSize => FormatVersion == 0 ? Version0FrameHeaderSize : IndexFrameHeader.Size;

        public IndexFrameHeader GetFrameHeader(long offset)
        {
            // Taken before Seek: on its first use FormatVersion seeks to 0 and reads, which would
            // leave the stream at offset 4 instead of at the header.
            var version = FormatVersion;
            Seek(offset);
            var header = new IndexFrameHeader();
            header.Read(reader, version);
            // Example: in a version 0 file a header at offset 100 gives next 121 and previous 79;
            // later versions step by IndexFrameHeader.Size instead.
            header.NextFrameOffset = offset + FrameHeaderSize;
            header.PreviousFrameOffset = offset - FrameHeaderSize;
            return header;
        }

        public IndexSectionHeader GetSectionHeader(long offset)
        {
            var version = FormatVersion;
            Seek(offset);
            var header = new IndexSectionHeader();
            header.Read(reader, version);
            return header;
        }

        private void Seek(long offset)
        {
            try
            {
                reader.BaseStream.Seek(offset, SeekOrigin.Begin);
            }
            catch (IOException e)
            {
                throw new MediaException("Could not seek in index stream.", e);
            }
        }
    }
}
