// Stand-in for the maker's Axis.MediaStreaming library: MediaFormatVerifier, written from AcsCore's callers.
using System.Collections.Generic;
using System.Linq;

namespace Axis.MediaStreaming
{
    /// <summary>Checks the stream's media-type frame against the requested video encoding and the accepted audio encodings.</summary>
    public class MediaFormatVerifier : ForwardingMediaFrameFilter
    {
        private readonly IAxisMediaTypeService mediaTypeService = new AxisMediaTypeService();

        public MediaFormatVerifier(VideoEncoding requestedVideoEncoding, IEnumerable<AudioEncoding> acceptedAudioEncodings)
        {
            RequestedVideoEncoding = requestedVideoEncoding;
            AcceptedAudioEncodings = acceptedAudioEncodings.ToArray();
        }

        public VideoEncoding RequestedVideoEncoding { get; }

        public IReadOnlyList<AudioEncoding> AcceptedAudioEncodings { get; }

        public override void Write(MediaFrame mediaItem)
        {
            if (mediaItem.MajorFormat == MajorFormat.MediaType)
            {
                var information = mediaTypeService.GetMediaInformation(mediaItem);
                var videoEncoding = information.Video?.VideoEncoding ?? VideoEncoding.None;
                var audioEncoding = information.Audio?.AudioEncoding ?? AudioEncoding.None;
                if (videoEncoding != RequestedVideoEncoding && RequestedVideoEncoding != VideoEncoding.Auto)
                {
                    throw new MediaException("Unexpected video encoding {0}, requested {1}.", videoEncoding, RequestedVideoEncoding);
                }

                if (!AcceptedAudioEncodings.Contains(audioEncoding))
                {
                    throw new MediaException("Unexpected audio encoding {0}.", audioEncoding);
                }
            }

            base.Write(mediaItem);
        }
    }
}
