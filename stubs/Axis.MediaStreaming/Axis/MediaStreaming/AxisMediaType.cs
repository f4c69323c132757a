// Stand-in for the maker's Axis.MediaStreaming library: AxisMediaType, written from AcsCore's callers.
using System;

namespace Axis.MediaStreaming
{
    /// <summary>Description of one stream (video or audio) of a media-type frame.</summary>
    public class AxisMediaType : IEquatable<AxisMediaType>
    {
        public AxisMediaType(MajorFormat majorFormat, VideoEncoding videoEncoding, AudioEncoding audioEncoding, Resolution resolution, double? frameRate)
        {
            MajorFormat = majorFormat;
            VideoEncoding = videoEncoding;
            AudioEncoding = audioEncoding;
            Resolution = resolution;
            FrameRate = frameRate;
        }

        public MajorFormat MajorFormat { get; }

        public VideoEncoding VideoEncoding { get; }

        public AudioEncoding AudioEncoding { get; }

        public Resolution Resolution { get; }

        public double? FrameRate { get; }

        public bool Equals(AxisMediaType other)
        {
            return other != null && ToString() == other.ToString();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AxisMediaType);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return AxisMediaTypeService.Serialize(this);
        }
    }
}
