using System;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat.Metadata;

/// <summary>
/// Classes that implement this interface can read data from metadata files.
/// </summary>
public interface IMetadataFileReader : IMediaFrameReadFilter
{
    /// <summary>
    /// Moves playback position to the given time.
    /// </summary>
    /// <param name="startTime">The time to jump to.</param>
    /// <param name="stopTime">The time to stop playback with StreamEnd.</param>
    void SetTimeInterval(DateTime startTime, DateTime stopTime);
}
