/*
 * Immutable description of a recording file that has started: its writer id, start time, and
 * whether it follows an earlier file of the same run. It also carries the video encoding, size,
 * audio encoding and transformation matrix, so a listener can register the file and its format
 * from this one event.
 */
using System;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Describes a recording file whose writing has started.
    /// </summary>
    public class FileWritingStartedEventArgs : EventArgs
    {
        /// <summary>
        /// Stores every value as given, with no checks; a null id or matrix is accepted.
        /// </summary>
        public FileWritingStartedEventArgs(
            FileWriterId fileWriterId,
            DateTime timestamp,
            bool isFileBreak,
            VideoEncoding videoEncoding,
            int width,
            int height,
            AudioEncoding audioEncoding,
            VideoTransformationMatrix transformationMatrix)
        {
            FileWriterId = fileWriterId;
            Timestamp = timestamp;
            IsFileBreak = isFileBreak;
            VideoEncoding = videoEncoding;
            Width = width;
            Height = height;
            AudioEncoding = audioEncoding;
            TransformationMatrix = transformationMatrix;
        }

        public FileWriterId FileWriterId { get; }

        public DateTime Timestamp { get; }

        /// <summary>True when the file follows another file of the same recording run.</summary>
        public bool IsFileBreak { get; }

        public VideoEncoding VideoEncoding { get; }

        public int Width { get; }

        public int Height { get; }

        public AudioEncoding AudioEncoding { get; }

        public VideoTransformationMatrix TransformationMatrix { get; }
    }
}
