using System;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat.Metadata;

/// <summary>
/// Defines methods and members for a class that can read
/// previously written metadata frames.
/// </summary>
public interface IMetadataFormatReader
{
    /// <summary>
    /// Move read position for next frame and read it.
    /// </summary>
    /// <returns>The frame read.</returns>
    MediaFrame GetFrame();

    /// <summary>
    /// Sets the time to start reading frames from.
    /// </summary>
    /// <param name="startTime">The start time.</param>
    void SetStartTime(DateTime startTime);

    /// <summary>
    /// Gets or sets the position to read the next frame from.
    /// </summary>
    long Position { get; set; }
}
