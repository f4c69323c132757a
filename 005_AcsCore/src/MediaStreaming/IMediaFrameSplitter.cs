using System;

namespace AcsCore.MediaStreaming
{
    using Axis.MediaStreaming;
    /// <summary>
    /// Each output returned by GetSplitterOutput reads the same written frames independently; the
    /// splitter is disposable, so its outputs should be released with it.
    /// </summary>
    public interface IMediaFrameSplitter : IMediaFrameWriteFilter, IDisposable
    {
        /// <summary>
        /// Adds a <see cref="Axis.MediaStreaming.IMediaFrameReadFilter"/> listenning to the output of the splitter.
        /// Several outputs can be addded.
        /// </summary>
        /// <param name="doIncludePreRollFrames">Pre-roll frames from the start of the GOP will be provided. Default is true.</param>
        /// <param name="availableFrameTimeout">If provided, outputs will expect next frame to be available for reading within this timeout.</param>
        /// <returns>The created <see cref="IMediaFrameSplitterOutput"/> created.</returns>
        IMediaFrameSplitterOutput GetSplitterOutput(bool doIncludePreRollFrames, TimeSpan? availableFrameTimeout);
    }
}
