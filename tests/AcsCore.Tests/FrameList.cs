using System.Collections.Generic;
using Axis.MediaStreaming;

namespace AcsCore.Tests
{
    /// <summary>The end of a filter chain: keeps the frames written to it.</summary>
    internal sealed class FrameList : IFlushableMediaFrameWriteFilter
    {
        public List<MediaFrame> Items { get; } = new List<MediaFrame>();

        public List<string> Calls { get; } = new List<string>();

        public void Start() => Calls.Add("Start");

        public void Stop() => Calls.Add("Stop");

        public void Flush() => Calls.Add("Flush");

        public void Write(MediaFrame mediaItem) => Items.Add(mediaItem);
    }
}
