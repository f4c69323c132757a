using System;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Defines methods and properties for a class that 
    /// writes media frames.
    /// </summary>
    public interface IMediaFormatWriter
    {
        /// <summary>
        /// Gets the start time of the last written media frame.
        /// </summary>
        DateTime LastMediaFrameStartTime { get; }

        /// <summary>
        /// Gets the current write position from the start of
        /// the stream.
        /// </summary>
        long CurrentPosition { get; }

        /// <summary>
        /// Adds a media frame to the media stream.
        /// </summary>
        /// <param name="mediaFrame">The media frame to add.</param>
        /// <remarks>AddMediaFrame writes a frame at the current write position. The position should be moved to a point after the written data when a frame is added. If an exception is thrown the position should not change.</remarks>
        long AddMediaFrame(MediaFrame mediaFrame);

        /// <summary>
        /// Writes any buffered frames to the underlying stream(s).
        /// </summary>
        void Flush();
    }
}
