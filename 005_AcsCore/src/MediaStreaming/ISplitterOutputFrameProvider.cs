using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.MediaStreaming;

namespace AcsCore.MediaStreaming
{
    /// <summary>
    /// Provides frames for the <see cref="IMediaFrameSplitterOutput"/>
    /// </summary>
    internal interface ISplitterOutputFrameProvider
    {
        /// <summary>
        /// Returns the frames starting from the last GOP frame forward to the newest frame up to one second back
        /// from the newest frame.
        /// </summary>
        Task<IReadOnlyList<MediaFrame>> GetInitFramesAsync(CancellationToken ct);

        /// <summary>
        /// Gets the next frame based on the provided splitter output state.
        /// </summary>
        MediaFrame GetFrame(SplitterOutputState state);
    }
}
