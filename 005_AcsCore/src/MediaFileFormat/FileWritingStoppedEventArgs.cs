/*
 * Immutable description of a finished recording file: its writer id, the stop time and how many
 * video frames it holds.
 */
using System;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Describes a recording file whose writing has stopped.
    /// </summary>
    public class FileWritingStoppedEventArgs : EventArgs
    {
        public FileWritingStoppedEventArgs(FileWriterId fileWriterId, DateTime timestamp, long videoFrameCount)
        {
            FileWriterId = fileWriterId;
            Timestamp = timestamp;
            VideoFrameCount = videoFrameCount;
        }

        public FileWriterId FileWriterId { get; }

        public DateTime Timestamp { get; }

        /// <summary>
        /// Counts video frames only; audio and media-type frames are not included.
        /// </summary>
        public long VideoFrameCount { get; }
    }
}
