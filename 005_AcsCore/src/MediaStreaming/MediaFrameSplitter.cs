/*
 * Fans one writer's stream of media frames out to any number of readers. The writer calls Start,
 * Write for each frame and Stop, which appends an end-of-stream frame. Initialization frames
 * (MediaType or Undefined) are kept once per format and released to readers when the first data
 * frame arrives. Every other frame is appended to a shared frame buffer, and each registered
 * SplitterOutputState gets one semaphore release per frame; readers fetch frames with GetFrame,
 * which moves their own read position. After each append, readers that fall too far behind are
 * flagged and dropped, and the buffer is trimmed to the slowest remaining reader. A reader-writer
 * lock with a timeout guards the buffer, and a monitor on the output list guards registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Text;
using Axis.Core.Threading;
using Axis.MediaStreaming;
using JetBrains.Annotations;

namespace AcsCore.MediaStreaming
{
    public class MediaFrameSplitter : IMediaFrameSplitter, ISplitterOutputFrameProvider
    {
        internal const int DefaultNumberOfFramesLimit = 1000;
        /// <summary>
        /// A reader that is this many frames behind or fewer is never treated as overflowed,
        /// whatever the byte size.
        /// </summary>
        internal const int MinimumFramesBeforeBufferOverflowCheck = 4;

        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes of unread data per reader.
        /// </summary>
        private const ulong DefaultMemorySizeLimit = 10 * 1024 * 1024;

        /// <summary>
        /// Lock waits give up after this time and throw MediaException, so a deadlock surfaces as
        /// an error instead of a hang.
        /// </summary>
        private static readonly TimeSpan DeadlockDetectionTimeout = TimeSpan.FromSeconds(30);

        private readonly int numberOfFramesLimit;
        private readonly ulong memorySizeLimit;
        private readonly IFrameBuffer frameBuffer;
        private readonly IAxisMediaTypeService axisMediaTypeService;
        private readonly ILog log = Log.Create();
        private readonly List<SplitterOutputState> outputStates = new List<SplitterOutputState>();
        /// <summary>
        /// Holds one frame per major format; a second frame of the same format is rejected in
        /// Write.
        /// </summary>
        private readonly Dictionary<MajorFormat, MediaFrame> initializationFrames = new Dictionary<MajorFormat, MediaFrame>();
        /// <summary>
        /// Set by the first data frame; GetInitFramesAsync waits on it so readers get the full set
        /// of initialization frames.
        /// </summary>
        private readonly AsyncManualResetEvent initializationFramesAvailable = new AsyncManualResetEvent();
        private readonly ReaderWriterLockSlim mediaFramesLock = new ReaderWriterLockSlim();
        private readonly Synchronized<bool> isExpectingVideoFrames = new Synchronized<bool>(false);
        private readonly Synchronized<bool> isVideoReceived = new Synchronized<bool>(false);
        private bool disposed;
        private readonly Synchronized<bool> started = new Synchronized<bool>(false);

        public MediaFrameSplitter(
            IFrameBuffer frameBuffer,
            IAxisMediaTypeService axisMediaTypeService,
            int numberOfFramesLimit = DefaultNumberOfFramesLimit,
            ulong memorySizeLimit = DefaultMemorySizeLimit)
        {
            this.frameBuffer = frameBuffer;
            this.axisMediaTypeService = axisMediaTypeService;
            this.numberOfFramesLimit = numberOfFramesLimit;
            this.memorySizeLimit = memorySizeLimit;

            log.Debug($"Creating instance, numberOfFramesLimit: {numberOfFramesLimit}, memorySizeLimit: {DataSize.GetByteSizeText(memorySizeLimit)}");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Start()
        {
            log.Debug("Start");

            // Do not clear data. This is supposed to be an append only stream.
            isExpectingVideoFrames.Value = false;
            // Resetting this makes the sync-point rule for the first video frame apply again after
            // every Start.
            isVideoReceived.Value = false;
            started.Value = true;
        }

        public void Stop()
        {
            log.Debug("Stop");

            // Cleared first, so a Write racing with Stop fails AssertStart instead of landing
            // after the end-of-stream frame.
            started.Value = false;

            RunInUpgradeableReadLock(() =>
            {
                // The end-of-stream frame goes through AddFrame so every reader's counter is
                // released for it, but no overflow check or cleanup runs.
                AddFrame(MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.Finished));
            });
        }

        public void Write(MediaFrame mediaItem)
        {
            AssertStart();

            log.Trace("Write {0}", mediaItem);

            // Initialization frames never enter the frame buffer and never release any reader's
            // counter.
            if (IsInitializationFrame(mediaItem))
            {
                if (initializationFrames.ContainsKey(mediaItem.MajorFormat))
                {
                    throw new MediaException("The major format, {0}, of this frame is already added.", MajorFormatDescription.GetDescription(mediaItem.MajorFormat));
                }

                initializationFrames.Add(mediaItem.MajorFormat, mediaItem);
            }
            else
            {
                CheckFirstVideoFrameIsSyncPoint(mediaItem);
                // A data frame arriving before any MediaType frame is rejected; an Undefined frame
                // alone does not satisfy this.
                if (!initializationFrames.TryGetValue(MajorFormat.MediaType, out MediaFrame mediaTypeFrame))
                {
                    throw new MediaException("No MediaType frame received.");
                }

                isExpectingVideoFrames.Value = ContainsVideo(mediaTypeFrame);
                // Setting the event again on later frames has no effect.
                initializationFramesAvailable.Set();

                // Only one thread at a time can hold the upgradeable lock, so add, overflow
                // removal and cleanup run as one unit per frame. Readers can still hold read
                // locks, and each step upgrades to the write lock only while it changes the
                // buffer. Cleanup runs after removal, so dropped readers no longer hold frames in
                // the buffer.
                RunInUpgradeableReadLock(() =>
                {
                    AddFrame(mediaItem);
                    RemoveAnyOverflowedSplitterOutputs();
                    CleanupFrameBuffer();
                });
            }
        }

        public IMediaFrameSplitterOutput GetSplitterOutput(bool doIncludePreRollFrames, TimeSpan? availableFrameTimeout)
        {
            log.Debug($"Attach output, include pre-roll frames: {doIncludePreRollFrames}");

            SplitterOutputState splitterOutputState = null;

            // The write lock keeps frames from being added between choosing the start position,
            // counting the frames already there and registering the state, so the semaphore count
            // matches the buffer.
            RunInWriteLock(() =>
            {
                // With pre-roll the reader starts at the last GOP start, so its first video frame
                // is a sync point. Without pre-roll it starts at the next add position and sees
                // only frames written from now on.
                var nextReadPosition = GetFirstReadPosition(doIncludePreRollFrames);
                var availableFrames = frameBuffer.GetNumberOfFramesFromPosition(nextReadPosition);
                splitterOutputState = new SplitterOutputState(nextReadPosition, GetPreRollBeforePosition(doIncludePreRollFrames), availableFrames);
                log.Debug($"First read position: {splitterOutputState.NextReadPosition}, pre-roll before position: {splitterOutputState.PreRollBeforePosition}");

                AddOutputState(splitterOutputState);
            });

            // The callback lets the returned output unregister its state; removing a state that
            // overflow removal already dropped does nothing.
            return new MediaFrameSplitterOutput(this, splitterOutputState, () => { RemoveOutputState(splitterOutputState); }, availableFrameTimeout);
        }

        async Task<IReadOnlyList<MediaFrame>> ISplitterOutputFrameProvider.GetInitFramesAsync(CancellationToken ct)
        {
            await initializationFramesAvailable.WaitAsync(ct);
            // Returns a snapshot of the initialization frames, in dictionary order.
            return initializationFrames.Values.ToList();
        }

        MediaFrame ISplitterOutputFrameProvider.GetFrame(SplitterOutputState state)
        {
            log.Trace($"GetFrame {state.NextReadPosition}");

            // A read lock lets several readers fetch at once; each writes only its own state's
            // NextReadPosition.
            var frame = RunInReadLock(() =>
            {
                // An overflowed reader has already been removed from the list, and its next read
                // fails here.
                if (state.IsBufferOverflown)
                {
                    throw new MediaException("Output overflow");
                }

                MediaFrame mediaFrame = frameBuffer.TryGetFrame(state.NextReadPosition);
                state.NextReadPosition = frameBuffer.GetNextPosition(state.NextReadPosition);
                return mediaFrame;
            });

            // A position with no stored frame yields null and fails this requirement.
            Asserter.Requires(frame != null);
            return frame;
        }

        /// <summary>
        /// Idempotent: only the first call disposes the lock.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                log.Debug("Disposing");
                mediaFramesLock.Dispose();
            }

            disposed = true;
        }

        private T RunInReadLock<T>(Func<T> func)
        {
            // If the lock is not acquired within the timeout this throws; the finally exits only a
            // lock that was entered.
            ThrowIfNotAcquired(mediaFramesLock.TryEnterReadLock(DeadlockDetectionTimeout));
            try
            {
                return func();
            }
            finally
            {
                mediaFramesLock.ExitReadLock();
            }
        }

        private void RunInUpgradeableReadLock(Action action)
        {
            // Entering the write lock later from inside this upgradeable lock is allowed by
            // ReaderWriterLockSlim, which is how Write and Stop call AddFrame and cleanup.
            ThrowIfNotAcquired(mediaFramesLock.TryEnterUpgradeableReadLock(DeadlockDetectionTimeout));
            try
            {
                action();
            }
            finally
            {
                mediaFramesLock.ExitUpgradeableReadLock();
            }
        }

        private void RunInWriteLock(Action action)
        {
            ThrowIfNotAcquired(mediaFramesLock.TryEnterWriteLock(DeadlockDetectionTimeout));
            try
            {
                action();
            }
            finally
            {
                mediaFramesLock.ExitWriteLock();
            }
        }

        [AssertionMethod]
        private static void ThrowIfNotAcquired(bool isAcquired)
        {
            if (!isAcquired)
            {
                throw new MediaException("Timeout when trying to enter lock.");
            }
        }

        private void AddFrame(MediaFrame frame)
        {
            // The write lock is held only for the append; counters are released after it is
            // exited, so a woken reader can take its read lock at once.
            RunInWriteLock(() => { frameBuffer.AddFrame(frame); });
            IncreaseFrameCounters();
        }

        /// <summary>
        /// One release per frame per registered reader keeps each semaphore's count equal to the
        /// frames that reader has not yet consumed.
        /// </summary>
        private void IncreaseFrameCounters()
        {
            foreach (var output in GetSplitterOutputStates())
            {
                output.FrameCounter.Release();
            }
        }

        private uint? GetPreRollBeforePosition(bool doIncludePreRollFrames)
        {
            // With pre-roll, frames before the last video frame's position count as pre-roll; if
            // there is no video frame, everything before the next add position does.
            return doIncludePreRollFrames ? frameBuffer.GetPositionOfLastVideoFrame() ?? frameBuffer.GetNextAddPosition() : (uint?)null;
        }

        private uint GetFirstReadPosition(bool doIncludePreRollFrames)
        {
            return doIncludePreRollFrames ? frameBuffer.GetStartPositionOfLastGop() : frameBuffer.GetNextAddPosition();
        }

        private bool ContainsVideo(MediaFrame mediaTypeFrame)
        {
            IReadOnlyList<AxisMediaType> mediaTypes = axisMediaTypeService.GetMediaTypes(mediaTypeFrame);
            AxisMediaType videoType = axisMediaTypeService.TryGetVideoType(mediaTypes);
            return videoType != null;
        }

        private void CheckFirstVideoFrameIsSyncPoint(MediaFrame mediaFrame)
        {
            if (IsFirstVideoFrame(mediaFrame))
            {
                if (mediaFrame.IsSyncPoint)
                {
                    isVideoReceived.Value = true;
                }
                else
                {
                    throw new MediaException("First video frame must be a sync point: {0}", mediaFrame);
                }
            }
        }

        private bool IsFirstVideoFrame(MediaFrame mediaFrame)
        {
            return mediaFrame.MajorFormat == MajorFormat.Video && !isVideoReceived.Value;
        }

        private void AssertStart()
        {
            Asserter.Requires(started.Value);
        }

        private void CleanupFrameBuffer()
        {
            var positions = GetSplitterOutputStates().Select(output => output.NextReadPosition).ToList();
            // With readers at positions 12 and 20, frames before 12 can be freed. With no readers,
            // the last GOP is kept so a new pre-roll reader can still start at a sync point.
            var lastFreePosition = positions.Any() ? positions.Min() : frameBuffer.GetStartPositionOfLastGop();
            var numberOfFramesToRemove = frameBuffer.GetNumberOfFramesToRemove(lastFreePosition);

            if (numberOfFramesToRemove > 0)
            {
                // Removal needs the write lock because readers index the buffer by position under
                // the read lock.
                RunInWriteLock(() => { frameBuffer.RemoveFrames(numberOfFramesToRemove); });
            }
        }

        private static bool IsInitializationFrame(MediaFrame mediaFrame)
        {
            return mediaFrame.MajorFormat == MajorFormat.MediaType || mediaFrame.MajorFormat == MajorFormat.Undefined;
        }

        /// <summary>
        /// With the default limits, 1001 unread frames overflow, while 3 unread frames totalling 20
        /// MB do not, because the check stops at the 4-frame minimum.
        /// </summary>
        private bool IsBufferOverflow(uint nextReadPosition)
        {
            var numberOfFrames = frameBuffer.GetNumberOfFramesFromPosition(nextReadPosition);
            if (numberOfFrames <= MinimumFramesBeforeBufferOverflowCheck)
            {
                return false;
            }

            if (numberOfFrames > numberOfFramesLimit)
            {
                log.Debug($"Maximum number of frames {numberOfFramesLimit} reached");
                return true;
            }

            var bufferSize = frameBuffer.GetBufferSize(nextReadPosition);
            if (bufferSize > memorySizeLimit)
            {
                log.Debug($"Memory size: {bufferSize} is above limit: {memorySizeLimit}, remaining frames: {numberOfFrames}");
                return true;
            }

            return false;
        }

        private void RemoveAnyOverflowedSplitterOutputs()
        {
            RunInWriteLock(() =>
            {
                foreach (var output in GetSplitterOutputStates().Where(output => IsBufferOverflow(output.NextReadPosition)).ToList())
                {
                    log.Info("Removing splitter output because of buffer overflow");
                    // The flag is set before removal so the reader's next GetFrame throws instead
                    // of blocking on a counter that will no longer be released.
                    output.IsBufferOverflown = true;

                    RemoveOutputState(output);
                }
            });
        }

        private IReadOnlyList<SplitterOutputState> GetSplitterOutputStates()
        {
            lock (outputStates)
            {
                // Returns a copy made under the monitor, so callers can iterate while other
                // threads add or remove outputs.
                return outputStates.ToArray();
            }
        }

        private void AddOutputState(SplitterOutputState splitterOutputState)
        {
            lock (outputStates)
            {
                outputStates.Add(splitterOutputState);
            }
        }

        private void RemoveOutputState(SplitterOutputState splitterOutputState)
        {
            lock (outputStates)
            {
                outputStates.Remove(splitterOutputState);
            }
        }
    }
}
