// Stand-in for the maker's Axis.MediaStreaming library: AxisMediaTypeService, written from AcsCore's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Axis.MediaStreaming
{
    /// <summary>
    /// Reads and writes media-type frames. The frame data is this stand-in's own plain text: one
    /// line per stream, "format;video encoding;audio encoding;width;height;frame rate".
    /// </summary>
    public class AxisMediaTypeService : IAxisMediaTypeService
    {
        public IReadOnlyList<AxisMediaType> GetMediaTypes(MediaFrame mediaTypeFrame)
        {
            if (mediaTypeFrame == null)
            {
                throw new ArgumentNullException(nameof(mediaTypeFrame));
            }

            return GetMediaTypes(mediaTypeFrame.GetData());
        }

        public IReadOnlyList<AxisMediaType> GetMediaTypes(IReadOnlyList<byte> data)
        {
            var text = Encoding.UTF8.GetString(data as byte[] ?? data.ToArray());
            return text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(Parse).ToArray();
        }

        public MediaFrame CreateMediaTypeFrame(params AxisMediaType[] mediaTypes)
        {
            var text = string.Join("\n", mediaTypes.Select(Serialize));
            return new MediaFrame(MajorFormat.MediaType, true, false, DateTime.MinValue, Encoding.UTF8.GetBytes(text));
        }

        public AxisMediaType TryGetVideoType(IReadOnlyList<AxisMediaType> mediaTypes)
        {
            return mediaTypes.FirstOrDefault(t => t.MajorFormat == MajorFormat.Video);
        }

        public VideoInformation TryGetVideoInformation(IReadOnlyList<AxisMediaType> mediaTypes)
        {
            var videoType = TryGetVideoType(mediaTypes);
            return videoType == null ? null : GetVideoInformation(videoType);
        }

        public AudioInformation TryGetAudioInformation(IReadOnlyList<AxisMediaType> mediaTypes)
        {
            var audioType = mediaTypes.FirstOrDefault(t => t.MajorFormat == MajorFormat.Audio);
            return audioType == null ? null : new AudioInformation(audioType.AudioEncoding);
        }

        public VideoInformation GetVideoInformation(AxisMediaType mediaType)
        {
            if (mediaType == null || mediaType.MajorFormat != MajorFormat.Video)
            {
                throw new MediaException("Not a video media type: {0}", mediaType);
            }

            return new VideoInformation(mediaType.VideoEncoding, mediaType.Resolution, mediaType.FrameRate);
        }

        public MediaInformation GetMediaInformation(MediaFrame mediaTypeFrame)
        {
            var mediaTypes = GetMediaTypes(mediaTypeFrame);
            return new MediaInformation(TryGetVideoInformation(mediaTypes), TryGetAudioInformation(mediaTypes));
        }

        public AxisMediaType GetVideoTypeWithRepairedSequenceHeader(AxisMediaType videoType)
        {
            // This plain description carries no codec sequence header, so there is nothing to repair.
            return videoType;
        }

        public AxisMediaType CreateMjpegVideoType(Resolution resolution, VideoTransformationMatrix transformationMatrix, double? frameRate)
        {
            return new AxisMediaType(MajorFormat.Video, VideoEncoding.Mjpeg, AudioEncoding.None, resolution, frameRate);
        }

        internal static string Serialize(AxisMediaType t)
        {
            return string.Join(";",
                t.MajorFormat, t.VideoEncoding, t.AudioEncoding,
                t.Resolution?.Width.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
                t.Resolution?.Height.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
                t.FrameRate?.ToString("R", CultureInfo.InvariantCulture) ?? string.Empty);
        }

        private static AxisMediaType Parse(string line)
        {
            var parts = line.Split(';');
            if (parts.Length != 6)
            {
                throw new MediaException("Invalid media type description: {0}", line);
            }

            try
            {
                var resolution = parts[3].Length == 0
                    ? null
                    : new Resolution(uint.Parse(parts[3], CultureInfo.InvariantCulture), uint.Parse(parts[4], CultureInfo.InvariantCulture));
                double? frameRate = parts[5].Length == 0 ? (double?)null : double.Parse(parts[5], CultureInfo.InvariantCulture);
                return new AxisMediaType(
                    (MajorFormat)Enum.Parse(typeof(MajorFormat), parts[0]),
                    (VideoEncoding)Enum.Parse(typeof(VideoEncoding), parts[1]),
                    (AudioEncoding)Enum.Parse(typeof(AudioEncoding), parts[2]),
                    resolution,
                    frameRate);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                throw new MediaException("Invalid media type description.", e);
            }
        }
    }
}
