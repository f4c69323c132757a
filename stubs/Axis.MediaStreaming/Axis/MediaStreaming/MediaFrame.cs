// Stand-in for the maker's Axis.MediaStreaming library: MediaFrame, written from AcsCore's callers.
using System;
using System.Globalization;
using System.Linq;

namespace Axis.MediaStreaming
{
    /// <summary>One frame of a media stream: its kind, sync point and pre-roll flags, start time and
    /// data. Frames are equal when all of these are.</summary>
    public class MediaFrame : IEquatable<MediaFrame>
    {
        public MediaFrame(MajorFormat majorFormat, bool isSyncPoint, bool preRoll, DateTime startTime, byte[] data)
            : this(majorFormat, isSyncPoint, preRoll, startTime, (DataSpan)(data ?? new byte[0]))
        {
        }

        public MediaFrame(MajorFormat majorFormat, bool isSyncPoint, bool preRoll, DateTime startTime, byte[] data, DigitalSignatureResult digitalSignatureValidity)
            : this(majorFormat, isSyncPoint, preRoll, startTime, data)
        {
            DigitalSignatureValidity = digitalSignatureValidity;
        }

        public MediaFrame(MajorFormat majorFormat, bool isSyncPoint, bool preRoll, DateTime startTime, DataSpan data)
        {
            MajorFormat = majorFormat;
            IsSyncPoint = isSyncPoint;
            PreRoll = preRoll;
            StartTime = startTime;
            Data = data ?? new byte[0];
        }

        public MajorFormat MajorFormat { get; }

        public bool IsSyncPoint { get; }

        public bool PreRoll { get; }

        public DateTime StartTime { get; }

        public DataSpan Data { get; }

        public DigitalSignatureResult DigitalSignatureValidity { get; }

        /// <summary>Reason of an end-of-stream frame.</summary>
        public EndOfStreamDescription EndOfStreamDescription { get; private set; }

        public static MediaFrame CreateEndOfStreamFrame()
        {
            return CreateEndOfStreamFrame(EndOfStreamDescription.Normal);
        }

        public static MediaFrame CreateEndOfStreamFrame(EndOfStreamDescription description)
        {
            return new MediaFrame(MajorFormat.EndOfStream, true, false, DateTime.MinValue, new byte[0])
            {
                EndOfStreamDescription = description
            };
        }

        public byte[] GetData()
        {
            return Data.ToByteArray();
        }

        public bool Equals(MediaFrame other)
        {
            return other != null &&
                   MajorFormat == other.MajorFormat &&
                   IsSyncPoint == other.IsSyncPoint &&
                   PreRoll == other.PreRoll &&
                   StartTime == other.StartTime &&
                   EndOfStreamDescription == other.EndOfStreamDescription &&
                   GetData().SequenceEqual(other.GetData());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MediaFrame);
        }

        public override int GetHashCode()
        {
            return ((int)MajorFormat * 397) ^ StartTime.GetHashCode() ^ (int)Data.Length;
        }

        public override string ToString()
        {
            var text = string.Format(CultureInfo.InvariantCulture, "MediaFrame {0} {1:HH:mm:ss.fffffff} {2} bytes{3}{4}",
                MajorFormat, StartTime, Data.Length, IsSyncPoint ? " SyncPoint" : string.Empty, PreRoll ? " PreRoll" : string.Empty);
            return MajorFormat == MajorFormat.EndOfStream ? text + " " + EndOfStreamDescription : text;
        }
    }
}
