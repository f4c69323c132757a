/*
 * Keeps an ordered window of media frames addressed by positions that do not shift: a frame's
 * position is its list index plus positionOfFirstMediaFrame. Removing frames from the front raises
 * that offset, so later positions stay valid. AddFrame appends frames, and readers ask for counts,
 * sizes and frames from a position. Readers also use GOP lookups to find where playback can start
 * and how many leading frames RemoveFrames can drop. Once a video frame has been added, GOP starts
 * are found by searching back for a video sync point; without video, a given position is its own
 * start.
 */
using System;
using System.Collections.Generic;
using Axis.MediaStreaming;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Text;

namespace AcsCore.MediaStreaming
{
    internal class FrameBuffer :
        IFrameBuffer
    {
        readonly ILog log =
            Log.Create();

        readonly List<MediaFrame> mediaFrames;
        /// <summary>
        /// Position of mediaFrames[0]; it grows by the count removed in RemoveFrames.
        /// </summary>
        uint positionOfFirstMediaFrame;

        /// <summary>
        /// Set when the first video frame is added; nothing clears it.
        /// </summary>
        bool hasVideo;

        public FrameBuffer()
        {
            log.Debug("Constructing");

            mediaFrames = new List<MediaFrame>();
        }

        public uint FrameCount => (uint)mediaFrames.Count;

        /// <summary>
        /// One past the last stored position; for example, first position 10 with 5 frames gives
        /// 15.
        /// </summary>
        uint NextAddPosition => positionOfFirstMediaFrame + (uint)mediaFrames.Count;

        public uint GetNextAddPosition()
        {
            return NextAddPosition;
        }

        /// <summary>
        /// Throws before storing the frame if its format is outside IsExpectedFormat, or if a frame
        /// of a format other than video or text is not a sync point.
        /// </summary>
        public void AddFrame(MediaFrame frame)
        {
            var format = frame.MajorFormat;

            Asserter.Requires(IsExpectedFormat(format), "Unexpected format: {0}", format);

            switch (format)
            {
                case MajorFormat.Video:
                case MajorFormat.Text:
                    // No special handling is done for video or text.
                    break;
                default:
                    if (!frame.IsSyncPoint)
                    {
                        // The logic to find the first position is based on the assumption that all
                        // GOPs start with a sync point frame.
                        throw new MediaException(
                            "Frame buffer only support non sync point frames for video format. " +
                            "Found non sync point for frame with {0} format", format);
                    }
                    break;
            }

            if (format == MajorFormat.Video)
            {
                hasVideo = true;
            }

            mediaFrames.Add(frame);
        }

        public uint GetNumberOfFramesFromPosition(uint position)
        {
            var nextAddPosition = NextAddPosition;

            AssertPositionNotTooLarge(position, nextAddPosition);

            // Counts the frames from position to the end; a position equal to NextAddPosition
            // gives 0.
            return nextAddPosition - position;
        }

        public ulong GetBufferSize(uint position)
        {
            var nextAddPosition = NextAddPosition;

            AssertPositionNotTooLarge(position, nextAddPosition);

            // Example: with first position 10, five frames and position 12, index is 2 and count
            // is 3, so the data lengths of the last three frames are summed.
            var index = GetIndex(position);
            var count = nextAddPosition - position;

            var frames = mediaFrames.GetRange((int)index, (int)count);

            ulong size = 0;
            frames.ForEach(frame => size += frame.Data.Length);

            return size;
        }

        public uint? GetPositionOfLastVideoFrame()
        {
            if (!hasVideo)
            {
                return null;
            }

            // Walks back from the newest frame; the hasVideo check above is what makes a match
            // expected here.
            for (var p = NextAddPosition - 1; p >= positionOfFirstMediaFrame; p--)
            {
                var format = mediaFrames[(int)GetIndex(p)].MajorFormat;

                if (format == MajorFormat.Video)
                {
                    return p;
                }
            }

            throw Asserter.FailException("No video frame found.");
        }

        public uint GetNextPosition(uint previousPosition)
        {
            // Positions are consecutive, so the next one is simply one higher.
            return previousPosition + 1;
        }

        public uint GetStartPositionOfLastGop()
        {
            // The search starts at NextAddPosition, which holds no frame. It lands on the newest
            // video sync point, or on NextAddPosition itself when none is found.
            var startPosition = GetStartPositionOfGop(NextAddPosition);
            Asserter.Requires(startPosition >= positionOfFirstMediaFrame,
                Txt.I($"{startPosition}, {positionOfFirstMediaFrame}"));

            return startPosition;
        }

        public MediaFrame TryGetFrame(uint position)
        {
            if (!IsPositionValid(position))
            {
                return null;
            }

            return mediaFrames[GetIndex(position)];
        }

        public uint GetNumberOfFramesToRemove(uint nextReadPosition)
        {
            // Frames before the GOP that holds nextReadPosition can go. For example, first
            // position 10, next read 15 and a video sync point at 13 give 3 frames to remove.
            var positionOfStartOfGop = GetStartPositionOfGop(nextReadPosition);

            return GetNumberOfFramesToPosition(positionOfStartOfGop);
        }

        public void RemoveFrames(uint numberOfFramesToRemove)
        {
            Parameter.Requires(numberOfFramesToRemove <= mediaFrames.Count,
                Txt.I($"{numberOfFramesToRemove}, {mediaFrames.Count}"));

            // Dropping frames from the front and raising the offset by the same count keeps every
            // remaining frame at its old position.
            mediaFrames.RemoveRange(0, (int)numberOfFramesToRemove);

            positionOfFirstMediaFrame += numberOfFramesToRemove;
        }

        uint GetNumberOfFramesToPosition(uint position)
        {
            Parameter.Requires(positionOfFirstMediaFrame <= position,
                 Txt.I($"positionOfFirstMediaFrame: {positionOfFirstMediaFrame}, position: {position}"));

            return position - positionOfFirstMediaFrame;
        }

        static bool IsExpectedFormat(MajorFormat format)
        {
            switch (format)
            {
                case MajorFormat.Video:
                case MajorFormat.Metadata:
                case MajorFormat.Audio:
                case MajorFormat.Text:
                case MajorFormat.EndOfStream:
                    return true;
                default:
                    return false;
            }
        }

        uint GetStartPositionOfGop(uint givenPosition)
        {
            Asserter.Requires(givenPosition >= positionOfFirstMediaFrame,
                Txt.I($"{givenPosition}, {positionOfFirstMediaFrame}"));

            // Position 0 can only be its own start, and returning here means the backward loop
            // never starts at the lowest unsigned value.
            if (givenPosition == 0)
            {
                return 0;
            }

            if (hasVideo)
            {
                // givenPosition may equal NextAddPosition, where TryGetFrame gives null, so the
                // search just moves on to older frames.
                for (var position = givenPosition; position >= positionOfFirstMediaFrame; position--)
                {
                    var frame = TryGetFrame(position);

                    if (frame != null && frame.MajorFormat == MajorFormat.Video && frame.IsSyncPoint)
                    {
                        return position;
                    }

                    // Stopping here instead of decrementing keeps the unsigned position from
                    // wrapping below 0 when the first position is 0.
                    if (position == positionOfFirstMediaFrame)
                    {
                        break;
                    }
                }
            }

            // For metadata and audio frames just start at given position.
            return givenPosition;
        }

        int GetIndex(uint position)
        {
            Asserter.Requires(position >= positionOfFirstMediaFrame,
                Txt.I($"position: {position}, positionOfFirstMediaFrame: {positionOfFirstMediaFrame}"));

            return (int)(position - positionOfFirstMediaFrame);
        }

        bool IsPositionValid(uint position)
        {
            return position >= positionOfFirstMediaFrame &&
                   position < positionOfFirstMediaFrame + mediaFrames.Count;
        }

        static void AssertPositionNotTooLarge(uint position, uint nextAddPosition)
        {
            Parameter.Requires(position <= nextAddPosition,
                Txt.I($"position: {position}, nextAddPosition: {nextAddPosition}"));
        }
    }
}
