using System;
using Axis.MediaStreaming;

namespace AcsCore.MediaStreaming
{
    /// <summary>
    /// One reader of a <see cref="IMediaFrameSplitter"/>. Disposing it detaches it from the splitter.
    /// </summary>
    public interface IMediaFrameSplitterOutput : IMediaFrameReadFilter, IDisposable
    {
        /// <summary>Ends reading: a pending or later Read returns null.</summary>
        void EndStreaming();
    }
}
