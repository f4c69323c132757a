/*
 * Serializes single metadata frames to a BinaryWriter and parses them back for format version 0.
 * MetadataFormatWriter and MetadataFormatReader both use this layout. Each frame is a 4-byte major
 * format, a 1-byte sync flag, an 8-byte DateTime.ToBinary timestamp, a 4-byte data length and then
 * the data, so a frame takes 17 bytes plus its data. The 4-byte version number at the head of a
 * file is not handled here: the format writer emits it, and the format reader passes it in as the
 * version argument. I/O failures surface as MediaException with the IOException as the inner
 * exception.
 */
using System;
using System.Globalization;
using System.IO;
using Axis.Core.Contracts;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat.Metadata
{
    public static class MetadataFileFormatHandler
    {
        /// <summary>
        /// Version written at the start of every file by MetadataFormatWriter; ReadMetadataFrame
        /// accepts only 0.
        /// </summary>
        public static readonly uint CurrentVersion = 0;
        public static readonly string DefaultFileNameSuffix = ".acsmd";

        /// <summary>
        /// Upper bound on the length field read back, 10 × 1024 × 1024 = 10,485,760 bytes, checked
        /// before the data array is allocated.
        /// </summary>
        private const int MaxAllowedFrameSize = 10 * 1024 * 1024;

        /// <summary>
        /// Writes metadata frame to stream.
        /// </summary>
        /// <returns>Bytes written.</returns>
        public static int WriteMetadataFrame(MediaFrame frame, BinaryWriter writer)
        {
            Parameter.RequiresNotNull(frame, "frame");
            Parameter.RequiresNotNull(writer, "writer");

            try
            {
                // mediaFrameType (4)
                writer.Write((uint)MajorFormat.Metadata);

                // isSyncPoint (1)
                writer.Write(frame.IsSyncPoint);

                // timestamp (8)
                writer.Write(frame.StartTime.ToBinary());

                // dataLength (4)
                writer.Write(frame.GetData().Length);

                // frameData (dataLength)
                writer.Write(frame.GetData());
            }
            catch (IOException e)
            {
                throw new MediaException("Could not write media frame to file format.", e);
            }

            // 4 + 1 + 8 + 4 header bytes; for example, 100 data bytes give 117, which
            // MetadataFormatWriter adds to its running position.
            return 17 + frame.GetData().Length;
        }

        /// <summary>
        /// Reads frame from BinaryReader.
        /// </summary>
        /// <exception cref="MediaException">If unsupported version of metadata file format.</exception>
        public static MediaFrame ReadMetadataFrame(BinaryReader reader, uint version)
        {
            Parameter.RequiresNotNull(reader);

            if (version == 0)
            {
                return ReadVersion0(reader);
            }

            throw new UnsupportedVersionException(string.Format(CultureInfo.InvariantCulture, "Reading from metadata file version {0} is not supported.", version));
        }

        private static MediaFrame ReadVersion0(BinaryReader reader)
        {
            uint dataLength;
            MediaFrame mediaFrame;
            try
            {
                // mediaFrameType (4)
                MajorFormat majorFormat = (MajorFormat)reader.ReadUInt32();
                // Rejects a frame whose type field is not Metadata before the rest of the frame is
                // read.
                CheckMajorFormat(majorFormat);

                // isSyncPoint (1)
                bool isSyncPoint = reader.ReadBoolean();

                DateTime timestamp;
                try
                {
                    // timestamp (8)
                    timestamp = DateTime.FromBinary(reader.ReadInt64());
                }
                catch (ArgumentException e)
                {
                    throw new MediaException("Found invalid time stamp.", e);
                }

                // dataLength (4)
                dataLength = reader.ReadUInt32();
                if (dataLength > MaxAllowedFrameSize)
                {
                    throw new MediaException("Found invalid data length: {0}", dataLength);
                }

                // frameData (dataLength)
                byte[] frameData = reader.ReadBytes((int)dataLength);

                mediaFrame = new MediaFrame(majorFormat, isSyncPoint, false, timestamp, frameData);
            }
            catch (IOException e)
            {
                // Reading a fixed-size field past the end throws EndOfStreamException, which is an
                // IOException. It becomes the inner exception here, which is how
                // MetadataFormatReader tells a cut-off file apart from other failures.
                throw new MediaException("Could not read media frame from file format.", e);
            }

            ThrowIfIncorrectDataLength(mediaFrame, dataLength);

            return mediaFrame;
        }

        private static void CheckMajorFormat(MajorFormat majorFormat)
        {
            if (majorFormat != MajorFormat.Metadata)
            {
                throw new MediaException("Invalid MajorFormat found: {0}", majorFormat);
            }
        }

        private static void ThrowIfIncorrectDataLength(MediaFrame frame, uint dataLength)
        {
            if (frame.GetData().Length >= dataLength)
            {
                return;
            }

            throw new MediaException("Requested reading {0} bytes frame data. Result was {1} bytes.", dataLength, frame.GetData().Length);
        }
    }
}
