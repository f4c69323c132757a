using System;
using Axis.MediaStreaming;

namespace AcsCore.MediaFileFormat
{
    /// <summary>
    /// Carries the frame that is about to be written.
    /// </summary>
    public class FrameWritingBeginEventArgs : EventArgs
    {
        public FrameWritingBeginEventArgs(MediaFrame mediaFrame)
        {
            MediaFrame = mediaFrame;
        }

        public MediaFrame MediaFrame { get; }
    }
}
