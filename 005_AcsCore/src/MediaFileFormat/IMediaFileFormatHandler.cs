using System.IO;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Defines members of a class that converts, reads and writes
    /// frames of the media file format.
    /// </summary>
    public interface IMediaFileFormatHandler
    {
        /// <summary>
        /// Gets the format version that frames are written in.
        /// </summary>
        MediaFileFormatVersion CurrentVersion { get; }

        /// <summary>
        /// Converts a stored media frame to a media frame.
        /// </summary>
        /// <param name="storedMediaFrame">The stored frame to convert.</param>
        /// <param name="videoEncoding">The video encoding of the frame.</param>
        /// <param name="audioEncoding">The audio encoding of the frame.</param>
        /// <returns>The converted media frame.</returns>
        MediaFrame ToMediaFrame(StoredMediaFrame storedMediaFrame, VideoEncoding videoEncoding, AudioEncoding audioEncoding);

        /// <summary>
        /// Converts a media frame to a stored media frame.
        /// </summary>
        /// <param name="frame">The frame to convert.</param>
        /// <returns>The converted stored media frame.</returns>
        StoredMediaFrame ToStoredMediaFrame(MediaFrame frame);

        /// <summary>
        /// Writes a stored media frame with the provided writer.
        /// </summary>
        /// <param name="frame">The frame to write.</param>
        /// <param name="writer">The writer to write to.</param>
        /// <returns>The number of bytes written.</returns>
        int WriteFrame(StoredMediaFrame frame, BinaryWriter writer);

        /// <summary>
        /// Reads a stored media frame of the given format version.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        /// <param name="version">The format version of the frame.</param>
        /// <returns>The stored media frame read.</returns>
        StoredMediaFrame ReadFrame(BinaryReader reader, MediaFileFormatVersion version);
    }
}
