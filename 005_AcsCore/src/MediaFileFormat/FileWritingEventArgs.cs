using System;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Carries the media time at which writing to a file started or stopped.
    /// </summary>
    public class FileWritingEventArgs : EventArgs
    {
        public FileWritingEventArgs(DateTime timestamp)
        {
            Timestamp = timestamp;
        }

        public DateTime Timestamp { get; }
    }
}
