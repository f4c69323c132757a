using System;
using AcsCore.FrameDecoding.DirectXMediaObject;
using AcsCore.FrameDecoding.DirectXMediaObject.Flags;
using Axis.MediaStreaming;

namespace AcsCore.FrameDecoding
{
    /// <summary>
    /// Steps shared by the code that drives media objects (decoder, image processor).
    /// </summary>
    public static class MediaObjectUtility
    {
        /// <summary>
        /// Returns the first output type of stream 0 the media object offers with the given subtype.
        /// </summary>
        public static AmMediaType GetMatchingOutputMediaType(IMediaObject mediaObject, Guid subType)
        {
            for (var typeIndex = 0; ; typeIndex++)
            {
                var mediaType = new AmMediaType();
                var hresult = mediaObject.GetOutputType(0, typeIndex, mediaType);
                if (hresult != 0)
                {
                    mediaType.Dispose();
                    throw new MediaException("No output media type with subtype {0} found.", subType);
                }

                if (mediaType.subType == subType)
                {
                    return mediaType;
                }

                mediaType.Dispose();
            }
        }

        /// <summary>
        /// Hands one frame's buffer to input stream 0, marked as sync point when the frame is one,
        /// with the frame time in 100 ns units.
        /// </summary>
        public static void ProcessDmoInput(IMediaObject mediaObject, IMediaBuffer inputBuffer, MediaFrame mediaFrame)
        {
            var flags = DmoInputDataBufferFlags.Time;
            if (mediaFrame.IsSyncPoint)
            {
                flags |= DmoInputDataBufferFlags.SyncPoint;
            }

            Utility.ThrowExceptionForHResult(
                mediaObject.ProcessInput(0, inputBuffer, flags, mediaFrame.StartTime.Ticks, 0),
                "Failed processing input");
        }
    }
}
