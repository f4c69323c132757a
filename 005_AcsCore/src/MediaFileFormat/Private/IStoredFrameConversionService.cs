using System.Collections.Generic;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat.Private;

/// <summary>
/// Defines the methods for the stored frame conversion service
/// </summary>
internal interface IStoredFrameConversionService
{
    /// <summary>
    /// Get the media frame of the given data that has repaired unreachable AAC HBR media type.
    /// </summary>
    /// <param name="data">The frame data.</param>
    /// <returns>The reconstructed media frame.</returns>
    MediaFrame GetRepairedMediaTypeFrame(IReadOnlyList<byte> data);

    /// <summary>
    /// Get the data of a media frame without the AAC HBR AU Header bytes from the given frame data.
    /// </summary>
    /// <param name="frameData">The frame data.</param>
    /// <returns>The media frame without AU header bytes.</returns>
    byte[] GetFrameDataWithoutAacHbrAuHeaderBytes(IReadOnlyList<byte> frameData);
}
