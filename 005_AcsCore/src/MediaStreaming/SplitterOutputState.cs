/*
 * Holds one splitter reader's state: where it reads next, where its pre-roll frames end, whether
 * it was dropped for overflow, and a semaphore counting frames ready for it. Position and overflow
 * flag are wrapped in Synchronized because the writer and the reader both touch them.
 */
using System.Threading;
using Axis.Core.Contracts;
using Axis.Core.Text;

namespace AcsCore.MediaStreaming
{
    internal class SplitterOutputState
    {
        private readonly Synchronized<uint> nextReadPosition = new Synchronized<uint>();
        private readonly Synchronized<bool> isBufferOverflown = new Synchronized<bool>(false);

        public SplitterOutputState(
            uint nextReadPosition,
            uint? preRollBeforePosition,
            uint availableFrames)
        {
            // The reader must start at or before the pre-roll boundary, so starting at 5 with a
            // boundary at 3 is rejected.
            Parameter.Requires(!preRollBeforePosition.HasValue || nextReadPosition <= preRollBeforePosition.Value, Txt.I($"nextReadPosition: {nextReadPosition}, preRollBeforePosition: {preRollBeforePosition}"));
            NextReadPosition = nextReadPosition;
            PreRollBeforePosition = preRollBeforePosition;

            // The starting count is the number of frames already buffered from the start position;
            // each appended frame adds one, with a ceiling of int.MaxValue.
            FrameCounter = new SemaphoreSlim((int)availableFrames, int.MaxValue);
        }

        public uint NextReadPosition
        {
            get => nextReadPosition.Value;
            set => nextReadPosition.Value = value;
        }

        public uint? PreRollBeforePosition { get; }
        public SemaphoreSlim FrameCounter { get; }

        public bool IsBufferOverflown
        {
            get => isBufferOverflown.Value;
            set => isBufferOverflown.Value = value;
        }
    }
}
