using System;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat.Metadata;

/// <summary>
/// Defines the properties and methods of a class that writes metadata frames
/// </summary>
public interface IMetadataFormatWriter
{
    /// <summary>
    /// The start time of the last written frame.
    /// </summary>
    DateTime LastMediaFrameStartTime { get; }

    /// <summary>
    /// The current metadata file position.
    /// </summary>
    long CurrentPosition { get; }

    /// <summary>
    /// Raised when writing to a metadata file has started.
    /// </summary>
    event EventHandler<EventArgs> FileWritingStarted;

    /// <summary>
    /// Writes the provided media frame to the media file.
    /// </summary>
    /// <param name="mediaFrame">The media frame to write.</param>
    long AddMetadataFrame(MediaFrame mediaFrame);

    /// <summary>
    /// Writes all buffered frames to any underlying streams.
    /// </summary>
    void Flush();
}
