using System;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Defines members of a write filter that writes media frames to several files.
    /// </summary>
    public interface IMultipleFileWriter : IFlushableMediaFrameWriteFilter
    {
        /// <summary>
        /// Raised when writing to a file has started.
        /// </summary>
        event EventHandler<FileWritingStartedEventArgs> FileWritingStarted;

        /// <summary>
        /// Raised when writing to a file has stopped.
        /// </summary>
        event EventHandler<FileWritingStoppedEventArgs> FileWritingStopped;

        /// <summary>
        /// Raised when a file has been closed.
        /// </summary>
        event EventHandler<FileClosedEventArgs> FileClosed;

        /// <summary>
        /// Raised before a frame is written.
        /// </summary>
        event EventHandler<FrameWritingBeginEventArgs> FrameWritingBegin;

        /// <summary>
        /// Raised after a frame has been written.
        /// </summary>
        event EventHandler<EventArgs> FrameWritingEnd;
    }
}
