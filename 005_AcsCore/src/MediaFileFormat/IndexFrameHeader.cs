using System;
using System.Globalization;
using System.IO;
using Axis.Core.Contracts;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    public class IndexFrameHeader
    {
        /// <summary>
        /// Bytes written by Write: 8 ticks, 4 format, 1 sync flag, 4 media size and 8 index,
        /// 8+4+1+4+8 = 25.
        /// </summary>
        public static long Size => 25;
        /// <summary>
        /// Never assigned, so it holds 0; version 0 headers carry no size and get this value on
        /// read.
        /// </summary>
        public static readonly uint NoMediaSize;

        /// <summary>
        /// The time stamp of the media frame.
        /// </summary>
        /// <remarks>
        /// Specifies the exact time when the image was acquired.
        /// It is given with 100ns resolution and it is based on the wall clock
        /// of the camera.
        /// </remarks>
        public DateTime Time { get; set; }

        /// <summary>
        /// Media type of the media frame.
        /// </summary>
        public MajorFormat MajorFormat { get; set; }

        /// <summary>
        /// Media frame is a synchronization point if true
        /// </summary>
        public bool IsSyncPoint { get; set; }

        /// <summary>
        /// Size of media frame. For video and audio this is the compressed size.
        /// </summary>
        public uint MediaSize { get; set; }

        /// <summary>
        /// Frame index corresponds to the position of the video frame within the
        /// video recording. It is guaranteed to grow for each newly recorded
        /// frame in the time domain.
        /// </summary>
        public long Index { get; set; }

        /// <summary>
        /// Position of next frame header in index format stream.
        /// </summary>
        public long NextFrameOffset { get; set; }

        /// <summary>
        /// Position of previous frame header in index format stream.
        /// </summary>
        public long PreviousFrameOffset { get; set; }

        public override string ToString()
        {
            const string format =
                "IndexFrameHeader {0:HH:mm:ss.fffffff}({1}) {2} {3} {4}" +
                "Index:{5} NextFrameOffset:{6} PreviousFrameOffset:{7}";

            return string.Format(
                CultureInfo.InvariantCulture,
                format,
                Time,
                Time.Kind,
                MajorFormat,
                MediaSize,
                IsSyncPoint ? "SyncPoint " : string.Empty,
                Index,
                NextFrameOffset,
                PreviousFrameOffset);
        }

        /// <summary>
        /// Writes the version 1 layout; NextFrameOffset and PreviousFrameOffset are not stored.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            try
            {
                writer.Write(Time.Ticks);
                writer.Write((int)MajorFormat);
                writer.Write(IsSyncPoint);
                writer.Write(MediaSize);
                writer.Write(Index);
            }
            catch (IOException e)
            {
                throw new MediaException("Could not write index frame header.", e);
            }
        }

        /// <summary>
        /// Reads previously stored index frame header. Refer to the documentation for the
        /// read of the correct version.
        /// </summary>
        /// <param name="reader">Reader</param>
        /// <param name="version">Version of the frame header data.</param>
        public void Read(BinaryReader reader, uint version)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Version 0 lacks the 4-byte media size field, so reading it with the version 1 layout
            // would misalign every following field.
            switch (version)
            {
                case 0:
                    ReadVersion0(reader);
                    break;
                case 1:
                    ReadVersion1(reader);
                    break;
                default:
                    throw IndexFileFormatHandler.CreateUnsupportedVersionException(version);
            }
        }

        /// <summary>
        /// Attempts to read an IndexFrameHeader from a stream using version 0.
        /// </summary>
        /// <param name="reader">Read</param>
        /// <exception cref="MediaException">Data is invalid or could not be read.</exception>
        private void ReadVersion0(BinaryReader reader)
        {
            try
            {
                Time = ReadHeaderTimestamp(reader);
                MajorFormat = (MajorFormat)reader.ReadInt32();
                IsSyncPoint = reader.ReadBoolean();
                MediaSize = NoMediaSize;
                Index = reader.ReadInt64();
            }
            catch (IOException e)
            {
                throw new MediaException("Could not read index frame header.", e);
            }
        }

        /// <summary>
        /// Attempts to read an IndexFrameHeader from a stream using version 1.
        /// </summary>
        /// <param name="reader">Read</param>
        /// <exception cref="MediaException">Data is invalid or could not be read.</exception>
        private void ReadVersion1(BinaryReader reader)
        {
            try
            {
                Time = ReadHeaderTimestamp(reader);
                MajorFormat = (MajorFormat)reader.ReadInt32();
                IsSyncPoint = reader.ReadBoolean();
                MediaSize = reader.ReadUInt32();
                Index = reader.ReadInt64();
            }
            catch (IOException e)
            {
                throw new MediaException("Could not read index frame header.", e);
            }
        }

        private static DateTime ReadHeaderTimestamp(BinaryReader reader)
        {
            var ticks = reader.ReadInt64();
            // Rejects tick counts the DateTime constructor would throw on, so corrupt data
            // surfaces as a MediaException.
            if (ticks > DateTime.MaxValue.Ticks || ticks < DateTime.MinValue.Ticks)
            {
                throw new MediaException("Invalid timestamp in index frame header. Value = '{0}'", ticks);
            }
            // The Kind is not stored, so read times come back as Unspecified.
            return new DateTime(ticks);
        }
    }
}
