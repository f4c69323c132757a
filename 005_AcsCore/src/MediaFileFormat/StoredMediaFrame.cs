using System;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    ///     Represents a media frame being read from a stored recording.
    /// </summary>
    public class StoredMediaFrame
    {
        /// <summary>
        ///     Constructs a stored media frame.
        /// </summary>
        /// <param name="version">Media file format version that the media frame originates from.</param>
        /// <param name="majorFormat">Kind of data frame represents, whether it is video, audio, media type or userdata.</param>
        /// <param name="isSyncPoint">Whether data is a sync point in the recording. Can be used to find "start" in a stream.</param>
        /// <param name="time">Local point in time the item occured or was recorded.</param>
        /// <param name="checksum">A checksum of the data. If <c>null</c> data does not have a checksum.</param>
        /// <param name="data">The frame data itself.</param>
        public StoredMediaFrame(MediaFileFormatVersion version, MajorFormat majorFormat, bool isSyncPoint, DateTime time, uint? checksum, byte[] data)
        {
            // Values are stored without validation. Data keeps the caller's array reference, and a
            // null Checksum means no checksum at all, which is distinct from 0.
            Version = version;
            MajorFormat = majorFormat;
            IsSyncPoint = isSyncPoint;
            Time = time;
            Checksum = checksum;
            Data = data;
        }

        /// <summary>
        ///     Media file format version that the media frame originates from.
        /// </summary>
        public MediaFileFormatVersion Version { get; }

        /// <summary>
        ///     Kind of data frame represents, whether it is video, audio, media type or userdata.
        /// </summary>
        public MajorFormat MajorFormat { get; }

        /// <summary>
        ///     Whether data is a sync point in the recording. Can be used to find "start" in a stream.
        /// </summary>
        public bool IsSyncPoint { get; }

        /// <summary>
        ///     Local point in time the item occured or was recorded.
        /// </summary>
        public DateTime Time { get; }

        /// <summary>
        ///     A checksum of the data. Value is <c>null</c> if data does not contain a checksum.
        /// </summary>
        public uint? Checksum { get; }

        /// <summary>
        ///     The frame data itself.
        /// </summary>
        public byte[] Data { get; }
    }
}
